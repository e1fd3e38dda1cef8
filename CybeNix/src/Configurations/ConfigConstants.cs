/*
 * Shared names and colors for acquisition settings; AcqSettingsConfig.Saved checks DEFAULT_NAME
 * before putting the default entry back at the list front.
 */
using System;

using System.Drawing;

namespace CybeNix.Configurations
{
    public static class ConfigConstants
    {
        public const String DEFAULT_NAME = "Default";
        public const String UNSAVED_NAME = "User Defined [Type a different name to save]";
        public const String MODIFIED_APPEND = " [New unsaved settings]";

        public readonly static Color DEFAULT_COLOR = Color.Gray;
        public readonly static Color UNSAVED_COLOR = Color.Transparent;
    }
}
