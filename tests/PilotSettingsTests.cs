/*
 * Tests the plugin's settings. These include the changes table lookup, the settings ViewModel that
 * reads and writes JSON through an ISettingValueProvider, and ParamsOrder editing. They also cover
 * the settings observer, parameter-to-attribute rules, DWG naming and client type numbers.
 * MemoryValue keeps the stored string in a property, so a test can see exactly what the ViewModel
 * wrote. Sheet gives a SheetParseResponse an empty project and the listed sheet parameters, where
 * a later duplicate name overwrites an earlier one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ascon.Pilot.SDK;
using ClientType = Ascon.Pilot.SDK.ClientType;
using Ixvero.RevitPrinter.Contracts;
using Ixvero.RevitPrinter.PilotApp.Extensions;
using Ixvero.RevitPrinter.PilotApp.Observers;
using Ixvero.RevitPrinter.PilotApp.ParametersSettings;
using Ixvero.RevitPrinter.PilotApp.Services;
using Ixvero.RevitPrinter.PilotApp.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class PilotSettingsTests
    {
        private class MemoryValue : ISettingValueProvider
        {
            public string Value { get; set; }

            public string GetValue() => Value;

            public void SetValue(string value) => Value = value;
        }

        private static SheetParseResponse Sheet(params (string Name, string Value)[] parameters)
        {
            var sheet = new SheetParseResponse { Project = new ProjectParseResponse() };
            foreach (var (name, value) in parameters)
            {
                sheet.SheetParameters[name] = value;
            }

            return sheet;
        }

        private static ChangeRow Row(string param0, string param1 = null) => new ChangeRow { Param0 = param0, Param1 = param1 };

        [Fact]
        public void LatestChangeIsTheRowBeforeTheFirstBlankOneElseTheLastInNumericOrder()
        {
            var order = new ParamsOrder().GetOrder();
            // Four rows are passed, but Count is 3 afterwards, so the blank first row is not kept.
            var table = new ChangesTable(new[] { new ChangeRow(), Row("Изм1", "Дата1"), Row("Изм2"), Row("Изм3") });
            var second = table[2];
            // Изм3 holds only a space, which counts as blank. With only Изм2 filled in, as below,
            // no row is returned.
            Assert.Same(second, table.GetLatestNotEmptyChange(Sheet(("Изм1", "1"), ("Изм2", "2"), ("Изм3", " ")), order));
            Assert.Equal(3, table.Count);
            Assert.Null(table.GetLatestNotEmptyChange(Sheet(("Изм2", "2")), order));

            var filled = new ChangesTable(new[] { Row("a"), Row("b"), Row("c"), Row("d") });
            // Every row has a value, so the pick follows the values read as numbers (3, 10, 2,
            // 10). Row "a" holds 3, which text order would put last, and it is not the one
            // returned.
            var latest = filled.GetLatestNotEmptyChange(Sheet(("a", "3"), ("b", "10"), ("c", "2"), ("d", "10")), order);
            Assert.Same(filled[3], latest);
        }

        [Fact]
        public void EditorLoadsSavedSettingsAndWritesTheWholeJsonBackOnEachChange()
        {
            var saved = JsonConvert.SerializeObject(new Settings
            {
                Rules = new List<ParamToAttrRule> { new ParamToAttrRule { ParamSource = ParamToAttrRule.Sheet, ParamName = "Номер", AttrName = "code" } },
                AllowedTypes = new List<AllowedType> { new AllowedType { Type = "project_folder" } },
                ChangesTable = new ChangesTable(new[] { Row("Изм1") }),
                ParamsOrder = new List<string> { "4", "0" },
                StorageFileNameLength = 8,
            });
            var value = new MemoryValue { Value = saved };
            // Loading shows stored ParamsOrder numbers as "Параметр" plus the number and leaves
            // the stored string untouched (Assert.Same).
            var model = new ViewModel(value);

            Assert.Equal("code", Assert.Single(model.Rules).AttrName);
            Assert.Equal("project_folder", Assert.Single(model.AllowedTypes).Type);
            Assert.Equal("Изм1", Assert.Single(model.ChangesTable).Param0);
            Assert.Equal(new[] { "Параметр4", "Параметр0" }, model.ParamsOrder);
            Assert.Equal(8, model.StorageFileNameLength);
            Assert.Same(saved, value.Value);

            // Each command writes the whole settings JSON back. After the rule edit and the added
            // change row, the written JSON holds the renamed second rule, two change rows, and
            // bare numbers again in ParamsOrder.
            model.AddRule.Execute(null);
            model.Rules[1].ParamName = "Стадия";
            model.AddChangeRow.Execute(null);
            model.AddType.Execute(null);
            var written = JObject.Parse(value.Value);
            Assert.Equal("Стадия", (string)written["Rules"][1]["ParamName"]);
            Assert.Equal(2, written["ChangesTable"].Count());
            Assert.Equal("project_folder", (string)written["AllowedTypes"].Single()["Type"]);
            Assert.Equal(new[] { "4", "0" }, written["ParamsOrder"].Select(x => (string)x));

            // An empty or malformed string yields the defaults: file name length 4, OverrideDwg
            // on, no rules and 20 parameters in the order.
            foreach (var broken in new[] { "", "{ not json" })
            {
                var defaults = new ViewModel(new MemoryValue { Value = broken });
                Assert.Equal(4, defaults.StorageFileNameLength);
                Assert.True(defaults.OverrideDwg);
                Assert.Empty(defaults.Rules);
                Assert.Equal(20, defaults.ParamsOrder.Count);
            }
        }

        /// <summary>
        /// The default order starts 0, 4, 8. Moving "Параметр4" up gives 4, 0, 8, and two moves
        /// down give 0, 8, 4. GetOrder returns bare numbers without the "Параметр" prefix.
        /// </summary>
        [Fact]
        public void ParamsOrderMovesTheSelectedItemAndGivesBareNumbers()
        {
            var order = new ParamsOrder { SelectedItem = "Параметр4" };
            order.UpCommand.Execute(null);
            Assert.Equal(new[] { "4", "0", "8" }, order.GetOrder().Take(3));
            order.DownCommand.Execute(null);
            order.DownCommand.Execute(null);
            Assert.Equal(new[] { "0", "8", "4" }, order.GetOrder().Take(3));

            order.SelectedItem = null;
            // Down is disabled while nothing is selected.
            Assert.False(order.DownCommand.CanExecute(null));
        }

        [Fact]
        public void SettingsObserverHandsOnOnlyItsKeysNonBlankValue()
        {
            var received = new List<Settings>();
            var observer = new PersonalSettingsObserver(received.Add);

            // Values under another key and whitespace-only values under the settings key are
            // skipped. Only the third call deserializes into a Settings that reaches the callback.
            observer.OnNext(new KeyValuePair<string, string>("other", "{\"ObjectType\":\"x\"}"));
            observer.OnNext(new KeyValuePair<string, string>(SettingsKey.RevitToPilotSettingsKey, " "));
            observer.OnNext(new KeyValuePair<string, string>(SettingsKey.RevitToPilotSettingsKey, "{\"ObjectType\":\"sheet\"}"));

            Assert.Equal("sheet", Assert.Single(received).ObjectType);
        }

        [Fact]
        public void RulesReadEachSourceAndFallBackToTheParameterName()
        {
            var sheet = Sheet(("Номер", "A101"));
            sheet.Project.Parameters["Номер"] = "П-1";
            sheet.TitleBlockParameters["Номер"] = "ОН";
            var rule = new ParamToAttrRule { ParamName = "Номер" };

            // With no ParamSource the rule reads the project parameter. An unknown source such as
            // "Другое" reads the title block, as TitleBlock does. A rule with no ParamName gives
            // null.
            Assert.Equal("П-1", rule.GetValue(sheet));
            rule.ParamSource = ParamToAttrRule.Sheet;
            Assert.Equal("A101", rule.GetValue(sheet));
            rule.ParamSource = ParamToAttrRule.TitleBlock;
            Assert.Equal("ОН", rule.GetValue(sheet));
            rule.ParamSource = "Другое";
            Assert.Equal("ОН", rule.GetValue(sheet));
            Assert.Null(new ParamToAttrRule().GetValue(sheet));

            // Without AttrName the name is built from ParamName. In this example the spaces, the
            // dot and the Cyrillic word are dropped, while digits and the underscore stay. A set
            // AttrName is returned as it is.
            Assert.Equal("SheetNo_1", new ParamToAttrRule { ParamName = "Sheet No._1 Лист" }.CheckAttrName());
            Assert.Equal("code", new ParamToAttrRule { ParamName = "Sheet", AttrName = "code" }.CheckAttrName());
            Assert.Null(ParamToAttrRule.DeserializeJson(" "));
        }

        [Fact]
        public void DwgNamesAreCutAndDated()
        {
            var today = DateTime.Today.ToString("dd.MM.yyyy");
            var inFolder = System.IO.Path.Combine("0", "ABCDEFGHIJ.dwg");
            // The second argument is the length limit. Short names keep the file name only,
            // cutting it to seven characters plus "~" when longer: "ABCDEFGHIJ" (10) becomes
            // "ABCDEFG~", and "ABCD" (4) stays. Without dating, CreateName returns the path
            // unchanged.
            var plain = new DwgNameFactory(false, 8);
            Assert.Equal("ABCDEFG~.dwg", plain.CreateShortName(inFolder));
            Assert.Equal("ABCD.dwg", plain.CreateShortName("ABCD.dwg"));
            Assert.Equal(inFolder, plain.CreateName(inFolder));

            // With dating on, today's date as dd.MM.yyyy is added after a space, before ".dwg", to
            // both short and full names.
            var dated = new DwgNameFactory(true, 8);
            Assert.Equal($"ABCDEFG~ {today}.dwg", dated.CreateShortName("ABCDEFGHIJ.dwg"));
            Assert.Equal($"ABCDEFGHIJ {today}.dwg", dated.CreateName("ABCDEFGHIJ.dwg"));
        }

        [Fact]
        public void EachNamedClientTypeHasItsNumber()
        {
            // GetClientNumber maps these five types, in this order, to 1 through 5.
            Assert.Equal(new[] { 1, 2, 3, 4, 5 },
                new[] { ClientType.ArchiveClient, ClientType.WebClient, ClientType.LongtermClient, ClientType.AutomationClient, ClientType.ExternalClient }
                    .Select(t => t.GetClientNumber()));
        }
    }
}
