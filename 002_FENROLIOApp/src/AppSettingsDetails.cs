/*
 * Wraps a list of AppSettingModel rows with the ServiceDetails status fields.
 */
using System.Collections.Generic;

namespace ALNERA.Services
{
    public class AppSettingsDetails : ServiceDetails
    {
        public List<AppSettingModel> AppSettings { get; set; }
    }
}
