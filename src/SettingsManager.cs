/*
 * Fixed plug-in settings: the per-user INI file and the REST endpoint URLs, all computed once when
 * the class is first used.
 */
using ElleVel.Classes.Utils;
using System;
using System.IO;

namespace ElleVel
{
    static class SettingsManager
    {
        /// <summary>
        /// Settings live under the per-user local application data folder, e.g.
        /// ...\AppData\Local\PrivivelPlugin\Data.dat.
        /// </summary>
        internal static readonly string INI_FILE_PATH = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PrivivelPlugin");
        internal static readonly IniFile INI_FILE = new IniFile(Path.Combine(INI_FILE_PATH, "Data.dat"));

        /// <summary>
        /// Read once at type initialization, so changing PRIVIVEL_SERVICE_URL later has no effect
        /// in a running session. Each endpoint below appends a path starting with a slash, so a
        /// base ending in a slash gives a doubled one.
        /// </summary>
        internal static readonly string REST_SERVICE_URL = Environment.GetEnvironmentVariable("PRIVIVEL_SERVICE_URL") ?? "https://orders-service.example";
        internal static readonly string REST_SERVICE_LOGIN_URL = REST_SERVICE_URL + "/api/Authentication";
        internal static readonly string REST_SERVICE__JEWELERY_MASTER_URL = REST_SERVICE_URL + "/api/file/alloys";
        internal static readonly string REST_SERVICE_SEND_ORDER_URL = REST_SERVICE_URL + "/api/file/postorder";
        internal static readonly string REST_SERVICE_GET_IMAGE = REST_SERVICE_URL + "/api/file/getImgForScreen";

        internal static readonly bool DEBUG_MODE = false;
    }
}
