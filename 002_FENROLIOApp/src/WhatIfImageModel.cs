/*
 * Ties an image URL to a measure name and an integer measure ID.
 */
namespace ALNERA.Services
{
    public class WhatIfImageModel
    {
        public string ImageUrl { get; set; }
        public string MeasureName { get; set; }
        public int MeasureId { get; set; }
    }
}
