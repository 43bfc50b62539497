using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.Diagnostics;
using System;
using System.Configuration;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace cake
{
    namespace My
    {
        [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal sealed class MySettings : global::System.Configuration.ApplicationSettingsBase
        {
            private static bool addedHandler;

            private static MySettings defaultInstance = (MySettings)global::System.Configuration.SettingsBase.Synchronized(new MySettings());

            private static object addedHandlerLockObject = RuntimeHelpers.GetObjectValue(new object());

            [DebuggerNonUserCode]
            public MySettings()
            {
            }

            [EditorBrowsable(EditorBrowsableState.Advanced)]
            [DebuggerNonUserCode]
            private static void AutoSaveSettings(object sender, EventArgs e)
            {
                if (MyProject.Application.SaveMySettingsOnExit)
                    MySettingsProperty.Settings.Save();
            }

            public static MySettings Default
            {
                get
                {
                    if (!addedHandler)
                    {
                        lock (addedHandlerLockObject)
                        {
                            if (!addedHandler)
                            {
                                MyProject.Application.Shutdown += AutoSaveSettings;
                                addedHandler = true;
                            }
                        }
                    }
                    return defaultInstance;
                }
            }
        }
    }

    namespace My
    {
        [global::Microsoft.VisualBasic.HideModuleName()]
        [DebuggerNonUserCode()]
        internal sealed class MySettingsProperty
        {
            [global::System.ComponentModel.Design.HelpKeywordAttribute("My.Settings")]
            internal static global::cake.My.MySettings Settings
            {
                get
                {
                    return global::cake.My.MySettings.Default;
                }
            }
        }
    }
}
