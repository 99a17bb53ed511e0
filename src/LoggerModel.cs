/*
 * Defines the shapes the portal's JSON is deserialized into, with Json.NET matching properties by
 * name. They cover the login reply, each dam, report and grid data, and the current-data message.
 * That message holds lists of rainfall and water-level readings. The screens read
 * AuthenticationModel, LoggerModel and SMSModel.
 */
using System;
using System.Collections.Generic;

namespace IxriNia
{
    public class AuthenticationModel
    {
        /// <summary>
        /// On a failed login, MainActivity reuses Token in locally built results to carry the error
        /// text shown to the user.
        /// </summary>
        public string Token { get; set; }
        public bool Success { get; set; }
        public string UserName { get; set; }
    }
    public class LoggerModel
    {
        /// <summary>
        /// Id is sent as the dam segment of the SMS URL, and Name labels the list row and the
        /// header button.
        /// </summary>
        public int Id { get; set; }
        public string Name { get; set; }
        public string Owner { get; set; }
        public string Basin { get; set; }
        public string Area { get; set; }
        public string River { get; set; }
        public double Capacity { get; set; }
        public bool IsInFeet { get; set; }
    }

    public class ReportModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public List<string> DbColumns { get; set; }
        public string Icon { get; set; }
        public string BgColor { get; set; }
    }

    public class GridModel
    {
        public List<string> ColumnHeaders { get; set; }
        public List<DataLoggerModel> Data { get; set; }
        public List<string> AverageValues { get; set; }
    }

    public class DataLoggerModel
    {
        public int Id { get; set; }
        public string LoggedTime { get; set; }
        public DateTime LoggedTimeDB { get; set; }
        public List<string> ColumnValues { get; set; }
        public List<string> CumulativeValues { get; set; }
    }

    public class SMSModel
    {
        /// <summary>
        /// Either list may be null or empty; SMSActivity then hides the matching text view.
        /// </summary>
        public List<RainFallMessageModel> Rain { get; set; }
        public List<WaterLevelMessageModel> Water { get; set; }
    }

    public class RainFallMessageModel
    {
        public DateTime FromDate { get; set; }

        public DateTime EndDate { get; set; }

        public DateTime YearStartDate { get; set; }

        public DateTime YearEndDate { get; set; }

        public string StationName { get; set; }

        /// <summary>
        /// SMSActivity shows both amounts followed by "mm".
        /// </summary>
        public decimal LastDayRain { get; set; }

        public decimal YearRain { get; set; }
    }

    public class WaterLevelMessageModel
    {
        public DateTime ReadingDate { get; set; }
        public string StationName { get; set; }
        /// <summary>
        /// Level and volume are shown exactly as received, followed by a unit label chosen by
        /// IsInFeet: "mtrs"/"mcum" or "ft"/"McFt".
        /// </summary>
        public string WaterLevel { get; set; }
        public string WaterVolume { get; set; }
        public bool IsInFeet { get; set; }
    }

}
