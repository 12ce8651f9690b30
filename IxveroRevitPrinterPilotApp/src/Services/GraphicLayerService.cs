/*
 * Holds the placement and content data of one graphic layer element as a plain implementation of
 * the Pilot SDK IGraphicLayerElement interface.
 */
using Ascon.Pilot.SDK;
using System;
using System.Windows;

namespace Ixvero.RevitPrinter.PilotApp.Services
{
    public class GraphicLayerService : IGraphicLayerElement
    {
        public Guid ElementId { get; set; }

        public VerticalAlignment VerticalAlignment { get; set; }

        public HorizontalAlignment HorizontalAlignment { get; set; }

        /// <summary>
        /// Nothing in this class assigns the get-only properties, so they keep their types' default
        /// values.
        /// </summary>
        public Guid ContentId { get; }

        public string ContentType { get; set; }

        public bool IsFloating { get; set; }

        public double OffsetY { get; }

        public double OffsetX { get; }

        public Point Scale { get; }

        public double Angle { get; }

        public int PositionId { get; }

        public int PageNumber { get; }
    }
}
