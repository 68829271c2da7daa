/*
 * Keeps per-user navigation settings in one shared ApplicationSettingsBase instance: recent
 * databases, output grouping and the fluid explorer position. Each getter stores a default when
 * the value is missing. On a ConfigurationException a getter calls FixConfigurationError, which
 * either resets the settings or deletes the broken user settings file and asks for a restart. The
 * first load upgrades values from a previous settings version. SetOwnerForm must be called before
 * FluidExplorerPosition is read, because its default depends on the owner form's screen.
 */
using Garnetra.SmartClient.Business.Navigation.Views.OutputExplorer;
using Garnetra.SmartClient.Infrastructure.Framework.Model.Data.Lists;
using System.Configuration;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Garnetra.SmartClient.Business.Navigation.Model
{
    [SettingsGroupName("Business.Navigation")]
    sealed internal class NavigationUserSettings : ApplicationSettingsBase
    {
        /// <summary>
        /// Set through SetOwnerForm; only the default fluid explorer position reads it, to find the
        /// screen the window is on.
        /// </summary>
        private Form OwnerForm;

        private static readonly NavigationUserSettings _NavigationUserSettings = new NavigationUserSettings();

        public static NavigationUserSettings Instance => _NavigationUserSettings;

        public NavigationUserSettings()
        {
            SettingsLoaded += NavigationUserSettings_SettingsLoaded;
            // The shared instance is saved when the process exits, so settings are written at
            // shutdown even when nobody calls Save.
            AppDomain.CurrentDomain.ProcessExit += (sender, args) => Instance.Save();
        }

        [UserScopedSetting]
        public RoundStack<String> RecentlyOpenedDatabases
        {
            get
            {
                try
                {
                    // A null or wrongly typed stored value is replaced with a new RoundStack built
                    // with 10, so callers get a list on a first start or after the upgrade cleared
                    // it.
                    if (!(this["RecentlyOpenedDatabases"] is RoundStack<String>))
                    {
                        this["RecentlyOpenedDatabases"] = new RoundStack<String>(10);
                    }

                    return this["RecentlyOpenedDatabases"] as RoundStack<String>;
                }
                catch (ConfigurationException exception)
                {
                    FixConfigurationError(exception);
                }
                // Reached only after FixConfigurationError returned from a successful Reset; the
                // 'as' cast gives null if the reset value is not a RoundStack.
                return this["RecentlyOpenedDatabases"] as RoundStack<String>;
            }
            set
            {
                this["RecentlyOpenedDatabases"] = value;
            }
        }

        [UserScopedSetting]
        public GroupOutputSelector OutputExplorerGroupBy
        {
            get
            {
                try
                {
                    // A missing value defaults to grouping by topic and is stored, so later reads
                    // return the same choice.
                    if (this["OutputExplorerGroupBy"] == null)
                    {
                        this["OutputExplorerGroupBy"] = GroupOutputSelector.GroupByTopic;
                    }

                    return (GroupOutputSelector)this["OutputExplorerGroupBy"];
                }
                catch (ConfigurationException exception)
                {
                    FixConfigurationError(exception);
                }
                return (GroupOutputSelector)this["OutputExplorerGroupBy"];
            }
            set { this["OutputExplorerGroupBy"] = value; }
        }

        private Point DefaultFluidExplorerPosition
        {
            get
            {
                if (OwnerForm == null)
                {
                    // Reading FluidExplorerPosition before SetOwnerForm ends here when no position
                    // is stored or the stored one is off screen.
                    throw new Exception("Ownerform was not set correctly");
                }

                var screen = Screen.FromControl(OwnerForm);
                var workingArea = screen.WorkingArea;
                // Offsets 100 right and 150 down inside the working area of the owner's screen;
                // for example, a screen at X 1920, Y 0 gives (2020, 150).
                return new Point(workingArea.X + 100, screen.WorkingArea.Y + 150);
            }
        }

        public void SetOwnerForm(Form ownerform)
        {
            OwnerForm = ownerform;
        }

        [UserScopedSetting]
        public Point FluidExplorerPosition
        {
            get
            {
                try
                {
                    if (this["FluidExplorerPosition"] == null)
                    {
                        this["FluidExplorerPosition"] = DefaultFluidExplorerPosition;
                    }

                    var storedPosition = (Point)this["FluidExplorerPosition"];


                    // A stored point outside every monitor, such as after a monitor is
                    // disconnected, yields the default position, but the stored value stays
                    // unchanged until the setter writes.
                    return SystemInformation.VirtualScreen.Contains(storedPosition)
                               ? storedPosition
                               : DefaultFluidExplorerPosition;
                }
                catch (ConfigurationException exception)
                {
                    // probably because our defined class has changed from
                    // last time
                    FixConfigurationError(exception);
                }

                // Runs only after a ConfigurationException whose reset worked.
                return (Point)this["FluidExplorerPosition"];
            }
            set
            {
                this["FluidExplorerPosition"] = value;
            }
        }

        private void NavigationUserSettings_SettingsLoaded(object sender, SettingsLoadedEventArgs e)
        {
            // A missing recent-database list counts as a fresh settings file, so values are
            // upgraded from the previous settings version, once: under Mono the reset below
            // reloads the settings and would raise this event again without end.
            SettingsLoaded -= NavigationUserSettings_SettingsLoaded;
            if (this["RecentlyOpenedDatabases"] == null)
            {
                Upgrade();
                // Clears any list that Upgrade copied over, so the getter later creates a new
                // RoundStack.
                this["RecentlyOpenedDatabases"] = null;
            }
        }

        // Fix for http://stackoverflow.com/questions/329021/c-sharp-user-config-app-config-appsettings-reset
        private void FixConfigurationError(ConfigurationException ex)
        {
            try
            {
                Reset();
            }
            catch (ConfigurationException resetException)
            {
                // in some case the filename for this exception is null, but the
                // inner exception has filename set.
                var filename = resetException.Filename;
                var inner = resetException.InnerException as ConfigurationException;
                if ((inner != null) && !string.IsNullOrEmpty(inner.Filename))
                {
                    // The inner exception's file name wins whenever it is set; the outer name is
                    // used only as a fallback.
                    filename = inner.Filename;
                }
                else if (string.IsNullOrEmpty(filename))
                {
                    // With no file name to delete, the reset failure is rethrown unchanged.
                    throw;
                }

                if (System.IO.File.Exists(filename))
                {
                    // Deleting the corrupt user settings file lets the next start load defaults;
                    // the current process cannot recover, so the exception below follows.
                    System.IO.File.Delete(filename);
                }
                else
                {
                    throw;
                }

                // Carries the inner exception of the original ConfigurationException, not the
                // reset failure.
                throw new Exception("The user settings (custom unit systems, etc) has become invalid.\n\nThey will automatically be reset to the default values, but it requires\na restart of the application.",ex.InnerException);
            }
        }


    }
}
