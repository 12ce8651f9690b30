/*
 * Opens the sheet-selection window modally. It resolves the window, view and view model from the
 * container, loads the parsed sheets and export setup names into the view model, sets the size and
 * position, and blocks until the user closes the window.
 */
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Windows;
using Ixvero.RevitPrinter.Contracts;
using Ixvero.RevitPrinter.Ui.SheetSelect;
using Ui;

namespace Ixvero.RevitPrinter.App
{
    public class UiApi
    {
        private readonly IServiceProvider serviceProvider;

        public UiApi(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        public void ShowDialog(ProjectParseResponse sheets, IList<string> allExportOptionsNames)
        {
            // GetService returns null for a type that is not registered, and these types are
            // registered only when Startup.ConfigureServices got window = true.
            var window = serviceProvider.GetService<MainWindow>();
            var select = serviceProvider.GetService<SheetsSelect>();
            var viewModel = serviceProvider.GetService<ViewModel>();
            viewModel.SetSheets(sheets, allExportOptionsNames);

            window.Title = "Печать листов";
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.Height = 700;
            window.Width = 500;
            window.ResizeMode = ResizeMode.CanResize;
            window.MaxWidth = 700;
            window.Content = select;
            window.DataContext = viewModel;
            window.ShowDialog();
        }
    }
}
