/*
 * Writes AutoCAD display colours through the COM preferences object. Each public setter fetches
 * the running application's Display preferences, turns the incoming object into a uint with
 * ConvertToUInt, and assigns it to one colour property. The text-window and model-background
 * setters then call Update on the application; the other three setters stop after the assignment.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Interop;

namespace PersonalPreferencesPluginR25
{
    public static class DisplaySettingsHelper
    {
        public static void SetTextWindowBackgroundColor(object value)
        {
            AcadApplication acadApp = (AcadApplication)Application.AcadApplication;
            AcadPreferencesDisplay display = acadApp.Preferences.Display;

            // A value that cannot be converted arrives here as 0, so it is written as colour 0
            // rather than rejected.
            uint color = ConvertToUInt(value);
            display.TextWinBackgrndColor = color;

            acadApp.Update();
        }

        public static void SetBackgroundColor(object value)
        {
            AcadApplication acadApp = (AcadApplication)Application.AcadApplication;
            AcadPreferencesDisplay display = acadApp.Preferences.Display;

            uint color = ConvertToUInt(value);
            display.GraphicsWinModelBackgrndColor = color;

            acadApp.Update();
        }

        public static void SetLayoutBackgroundColor(object value)
        {
            AcadApplication acadApp = (AcadApplication)Application.AcadApplication;
            AcadPreferencesDisplay display = acadApp.Preferences.Display;

            uint color = ConvertToUInt(value);
            display.GraphicsWinLayoutBackgrndColor = color;
        }


        public static void SetXhairPickboxEtcColor(object value)
        {
            AcadApplication acadApp = (AcadApplication)Application.AcadApplication;
            AcadPreferencesDisplay display = acadApp.Preferences.Display;

            uint color = ConvertToUInt(value);
            display.ModelCrosshairColor = color;

        }

        public static void SetLayoutXhairPickBoxEtcColor(object value)
        {
            AcadApplication acadApp = (AcadApplication)Application.AcadApplication;
            AcadPreferencesDisplay display = acadApp.Preferences.Display;

            uint color = ConvertToUInt(value);
            display.LayoutCrosshairColor = color;

        }

        /// <summary>
        /// uint, int and long values are cast directly. Anything else goes through its string form,
        /// so "255" gives 255, while "-1" or "abc" fail to parse and give 0.
        /// </summary>
        private static uint ConvertToUInt(object value)
        {
            switch (value)
            {
                case uint uintValue:
                    return uintValue;
                case int intValue:
                    return (uint)intValue;
                case long longValue:
                    return (uint)longValue;
                default:
                    if (uint.TryParse(value.ToString(), out var parsed))
                        return parsed;
                    return 0;
            }
        }
    }
}
