/*
 * Holds the open file's path and its unsaved-changes flag and builds the window title from both,
 * so each setter also notifies TitlebarText.
 */
using System.IO;
using System.Windows.Forms;

namespace Com.Norritor.Cake.CakeApp.DataBinding
{
    public class FileBindings : BaseBindings
    {
        string filename;
        bool dirty;

        public string Filename
        {
            get => filename;
            set
            {
                // Notifications fire only when the value actually changes.
                if (filename != value)
                {
                    filename = value;
                    NotifyPropertyChanged(nameof(Filename));
                    NotifyPropertyChanged(nameof(TitlebarText));
                }
            }
        }

        public bool IsDirty
        {
            get => dirty;
            set
            {
                if (dirty != value)
                {
                    dirty = value;
                    NotifyPropertyChanged(nameof(IsDirty));
                    NotifyPropertyChanged(nameof(TitlebarText));
                }
            }
        }

        public string TitlebarText
        {
            get
            {
                // E.g. a path ending in run.cake with unsaved changes gives run.cake* - CAKE; with
                // no filename it gives (untitled) - CAKE.
                return (filename == null ? "(untitled)" : Path.GetFileName(filename))
                            + (dirty ? "*" : string.Empty) + " - CAKE";
            }
        }
    }
}
