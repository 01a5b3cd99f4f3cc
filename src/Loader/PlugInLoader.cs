/*
 * Registers the loader as the model's IPlugInLoader service, reads the plug-in configuration
 * through ConfigReader and, on Init, extends the private probing path, auto-loads the configured
 * plug-ins and then calls Initialized on each loaded one. Loading resolves the assembly and type,
 * creates the instance, wires its help and show-request handlers and finally connects it to the
 * shared model. Showing goes through ShowPlugInTest, which loads the plug-in and checks that it is
 * a Windows Forms control, then raises the single show delegate and records the plug-in as current
 * for its role. Editor lookup uses an extension map that is built lazily and cleared when
 * configuration adds a plug-in. The static model and instance fields are set by the constructor
 * and cleared on Dispose.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;

using BelneVel.KRCModel;
using BelneVel.Loader.Configuration;
using BelneVel.PlugIn;
using BelneVel.KRCModel.Commands;

namespace BelneVel.Loader
{
    public class PlugInLoader : IDisposable, IPlugInLoader
    {
        /// <summary>
        /// Shared by all loaders; the constructor overwrites it and Dispose clears it. Load hands
        /// it to each plug-in's Connect.
        /// </summary>
        internal static IKRCModel krcModel;
        /// <summary>
        /// Holds the most recently constructed loader until Dispose sets it to null.
        /// </summary>
        internal static PlugInLoader instance;

        /// <summary>
        /// Supplies the search paths, the plug-in list and the PlugInAdded event. It is null after
        /// Dispose, and SetCurrentPlugIn(IPlugIn) is the only member that checks for that.
        /// </summary>
        internal ConfigReader configReader;
        private bool disposed = false;

        /// <summary>
        /// The model is stored before AddService and ExpandMetaPath use it. The loader is
        /// registered as a service before Init, so other code can obtain it before any plug-in is
        /// loaded.
        /// </summary>
        public PlugInLoader(IKRCModel model)
        {
            instance = this;
            krcModel = model;
            krcModel.AddService(typeof(IPlugInLoader), this);
            configReader = new ConfigReader(krcModel.ExpandMetaPath(@"%InstallationDir%\Roboter\Log"));
        }

        /// <summary>
        /// The probing paths are extended first so that auto-loaded assemblies can resolve their
        /// dependencies. Initialized runs in a second pass, after every auto-load has finished. The
        /// PlugInAdded handler is attached last, so entries added before that point are not
        /// auto-loaded through the event.
        /// </summary>
        public void Init()
        {
            if (TraceSwitches.General.TraceVerbose)
            {
                Trace.WriteLine("PlugInLoader Init" + ": " + DateTime.Now.ToLongTimeString(), "HMI");
            }

            int starts;
            string subPath;


            // set Paths for SearchPathes
            foreach (string path in configReader.GetSearchPaths())
            {
                // A relative path is passed on unchanged because AppendPrivatePath expects paths
                // relative to the application base directory.
                if (!Path.IsPathRooted(path))
                {
                    AppDomain.CurrentDomain.AppendPrivatePath(path);
                }
                else
                {
                    // A rooted path is used only when it begins with the base directory, ignoring
                    // case; for example, base "C:\App\" and path "C:\App\Plugins" give "Plugins".
                    // Rooted paths outside the base are ignored.
                    starts = path.IndexOf(AppDomain.CurrentDomain.BaseDirectory, StringComparison.OrdinalIgnoreCase);
                    if (starts == 0)
                    {
                        subPath = path.Substring(AppDomain.CurrentDomain.BaseDirectory.Length);
                        AppDomain.CurrentDomain.AppendPrivatePath(subPath);
                    }
                }
            }

            // load all auto load plug-ins:
            foreach (PlugInData pid in configReader.PlugIns)
            {
                // Entries that are not autoload stay unloaded until a Load or ShowPlugIn call asks
                // for them.
                if (pid.LoadingType == PlugInLoadingType.Autoload)
                {
                    AutoLoad(pid);
                }
            }

            // This checks every configured entry, so a plug-in loaded as a side effect of
            // another's auto-load also receives Initialized.
            foreach (PlugInData pid in configReader.PlugIns)
            {
                if (pid.PlugIn != null)
                    pid.PlugIn.Initialized();
            }
            
            configReader.PlugInAdded += new CurrentPlugInChangedHandler(OnPlugInAdded);
        }

        /// <summary>
        /// A service is only loaded. Any other role is shown, which loads it and raises the show
        /// delegate. Every exception is caught and traced, so one bad entry does not stop the loops
        /// in Init or OnPlugInAdded.
        /// </summary>
        private void AutoLoad(PlugInData pid)
        {
            try
            {
                    if (pid.Role == PlugInRole.Service)
                    {
                        (this as IPlugInLoader).Load(pid);
                    }
                    else
                    {
                        (this as IPlugInLoader).ShowPlugIn(pid);
                    }
            }
            catch (InvalidPlugInException invalid)
            {
                if (TraceSwitches.General.TraceError)
                {
                    Trace.Fail("PlugInLoader AutoLoad" + ": " + pid.Name, invalid.Message);
                }
            }
            catch (UnknownPlugInException unknownPlugIn)
            {
                if (TraceSwitches.General.TraceError)
                {
                    Trace.Fail("PlugInLoader AutoLoad" + ": " + pid.Name, unknownPlugIn.Message);
                }
            }
            catch (System.Exception exc)
            {
                if (TraceSwitches.General.TraceError)
                {
                    Trace.Fail("PlugInLoader AutoLoad" + ": " + pid.Name, exc.Message);
                }
            }
        }

        /// <summary>
        /// Unlike Init, the new plug-in gets Initialized straight after its own load rather than
        /// after a pass over all entries.
        /// </summary>
        private void OnPlugInAdded(PlugInData piData)
        {
            // The extension map is built again on its next use, so the new module's editor
            // extensions are found.
            _extensionMap = null;
            if (piData.LoadingType == PlugInLoadingType.Autoload)
            {
                AutoLoad(piData);
                if (piData.PlugIn != null)
                    piData.PlugIn.Initialized();
            }
        }


        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);			
        }

        /// <summary>
        /// The flag is set even on the finalizer path, where disposing is false and nothing else is
        /// released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if(!disposed)
            {
                if(disposing)
                {
                    if (configReader != null)
                    {
                        configReader.Dispose();
                        configReader = null;
                    }
					
                    // These fields are static, so clearing them affects every loader in the
                    // process.
                    krcModel = null;
                    instance = null;
                }
            }
            disposed = true;	
        }

        // Use C# destructor syntax for finalization code.
        ~PlugInLoader()      
        {
            // Simply call Dispose(false).
            Dispose (false);
        }

        #endregion

        #region IPlugInLoader

        #region Show PlugIns

        /// <summary>
        /// The string overloads resolve the name through the indexer, which throws for unknown or
        /// disabled names. The overloads without select pass true.
        /// </summary>
        void IPlugInLoader.ShowPlugIn(string name)
        {
            (this as IPlugInLoader).ShowPlugIn((this as IPlugInLoader)[name], true);
        }

        void IPlugInLoader.ShowPlugIn(string name, bool select)
        {
            (this as IPlugInLoader).ShowPlugIn((this as IPlugInLoader)[name], select);
        }

        void IPlugInLoader.ShowPlugIn(PlugInData pid)
        {
            (this as IPlugInLoader).ShowPlugIn(pid, true);
        }

        /// <summary>
        /// ShowPlugInTest must run first because it loads the plug-in and rejects non-displays
        /// before the delegate sees them.
        /// </summary>
        void IPlugInLoader.ShowPlugIn(PlugInData pid, bool select)
        {
            ShowPlugInTest(pid);
            RaiseShowPlugIn(pid, select);
        }

        void IPlugInLoader.ShowPlugIn(string name, object[] parameter)
        {
            (this as IPlugInLoader).ShowPlugIn((this as IPlugInLoader)[name], parameter, true);
        }

        void IPlugInLoader.ShowPlugIn(string name, object[] parameter, bool select)
        {
            (this as IPlugInLoader).ShowPlugIn((this as IPlugInLoader)[name], parameter, select);
        }

        void IPlugInLoader.ShowPlugIn(PlugInData pid, object[] parameter)
        {
            (this as IPlugInLoader).ShowPlugIn(pid, parameter, true);
        }

        void IPlugInLoader.ShowPlugIn(PlugInData pid, object[] parameter, bool select)
        {
            ShowPlugInTest(pid);
            RaiseShowPlugIn(pid, parameter, select);
        }

        void IPlugInLoader.ShowPlugIn(string name, CommandIdentifyer command)
        {
            (this as IPlugInLoader).ShowPlugIn((this as IPlugInLoader)[name], command, true);
        }

        void IPlugInLoader.ShowPlugIn(string name, CommandIdentifyer command, bool select)
        {
            (this as IPlugInLoader).ShowPlugIn((this as IPlugInLoader)[name], command, select);
        }

        void IPlugInLoader.ShowPlugIn(PlugInData pid, CommandIdentifyer command)
        {
            (this as IPlugInLoader).ShowPlugIn(pid, command, true);
        }

        void IPlugInLoader.ShowPlugIn(PlugInData pid, CommandIdentifyer command, bool select)
        {
            ShowPlugInTest(pid);
            RaiseShowPlugIn(pid, command, select);
        }

        /// <summary>
        /// Throws ArgumentNullException for null. Services are rejected before Load, so this path
        /// never instantiates a service. After loading, the instance must expose a display that is
        /// a Windows Forms Control; otherwise InvalidPlugInException is thrown.
        /// </summary>
        private void ShowPlugInTest(PlugInData pid)
        {
            // test 
            if (pid == null)
            {
                throw new ArgumentNullException("PlugInData pid");
            }
            
            if (pid.Role == PlugInRole.Service)
            {
                throw new InvalidPlugInException(pid, Messages.ServicesCannotBeShown, "A service can not be shown!");
            }
            // because this is the only way to access the plug-in:
            (this as IPlugInLoader).Load(pid);
            if (pid.PlugInDisplay == null || !(pid.PlugInDisplay is System.Windows.Forms.Control))
            {
                throw new InvalidPlugInException(pid, Messages.PlugInIsNoDisplay, "The PlugIn is not a display!");
            }
        }

        /// <summary>
        /// Holds a single handler. Assigning it replaces any earlier handler instead of combining
        /// with it, and there is no getter.
        /// </summary>
        private ShowPlugInEventHandler showPlugInEvent;
        public ShowPlugInEventHandler OnShowPlugIn
        {
            set { showPlugInEvent = value; }
        }
        /// <summary>
        /// The current plug-in is recorded only when a handler is set, so without one a show call
        /// only loads and checks the plug-in.
        /// </summary>
        private void RaiseShowPlugIn(PlugInData pid, bool select)
        {
            if (showPlugInEvent != null)
            {
                showPlugInEvent(this, new ShowPlugInEventArgs(pid, select));
                (this as IPlugInLoader).SetCurrentPlugIn(pid);
            }
        }
        private void RaiseShowPlugIn(PlugInData pid, object[] parameter, bool select)
        {
            if (showPlugInEvent != null)
            {
                showPlugInEvent(this, new ShowPlugInEventArgs(pid, parameter, select));
                (this as IPlugInLoader).SetCurrentPlugIn(pid);
            }
        }
        private void RaiseShowPlugIn(PlugInData pid, CommandIdentifyer command, bool select)
        {
            if (showPlugInEvent != null)
            {
                showPlugInEvent(this, new ShowPlugInEventArgs(pid, command, select));
                (this as IPlugInLoader).SetCurrentPlugIn(pid);
            }
        }
        #endregion

        #region Load and get PlugIns
        PlugInData IPlugInLoader.Load(string name)
        {
            PlugInData pid = (this as IPlugInLoader)[name];
            return (this as IPlugInLoader).Load(pid);
        }

        /// <summary>
        /// Returns at once when an instance already exists, so repeated calls neither recreate nor
        /// reconnect it. On success the entry holds a connected instance; every failure surfaces as
        /// InvalidPlugInException, except errors from the constructor or Connect.
        /// </summary>
        PlugInData IPlugInLoader.Load(PlugInData pid)
        {
            if (pid.PlugIn != null)
            {
                return pid;
            }
            Assembly assembly;

            // get the Assembly
            try
            {
                // The plug-in's own folder is added to probing before LoadFrom, so assemblies next
                // to it can be resolved.
                AppDomain.CurrentDomain.AppendPrivatePath(Path.GetDirectoryName(pid.AssemblyPath));

                assembly = Assembly.LoadFrom(pid.AssemblyFullPath);
                // The exception thrown here is caught by the catch below and wrapped a second
                // time, with the same message.
                if (assembly == null)
                {
                    throw new InvalidPlugInException(pid, Messages.AssemblyNotFound, "Assembly not found");
                }
            }
            catch (System.Exception invalid)
            {
                throw new InvalidPlugInException(pid, Messages.AssemblyNotFound, "Assembly not found", invalid);
            }

            // get the type:
            Type type;
            try
            {
                // throwOnError is true and ignoreCase is true, so a type name that differs from
                // the configured one only in case still matches.
                type = assembly.GetType(pid.TypeName, true, true);
            }
            catch (System.Exception exc)
            {
                if (TraceSwitches.General.TraceError)
                {
                    Trace.Fail("PlugInLoader IPlugInLoader.Load", exc.Message);
                }
                throw new InvalidPlugInException(pid, Messages.PlugInTypeNotFound, "PlugIn type not found", exc);
            }

            // The interface is matched by its simple name, case-sensitively, not by its full type.
            if (type.GetInterface("IPlugIn") == null)
            {
                throw new InvalidPlugInException(pid, Messages.IPlugInInterfaceNotImplemented, "IPlugIn interface not implemented");                

            }

            if (type.GetInterface("IPlugInDisplay") != null)
            {
                // A display plug-in is built through a constructor taking display mode and
                // command-bar mode, in that order; other plug-ins are built with no arguments.
                object[] args = new object[] { pid.DisplayMode, pid.CommandBarMode };

                pid.plugInReference = (IPlugIn)assembly.CreateInstance(type.FullName, false,
                    BindingFlags.CreateInstance, null, args, null, null);
                // DisplayStyle and the ShowRequest handler are set before Connect, so a plug-in
                // may request showing while it connects.
                pid.PlugInDisplay.DisplayStyle = pid.DisplayStyle;
                pid.PlugInDisplay.ShowRequest += new ShowRequestEventHandler(OnShowRequest);
            }
            else
            {
                pid.plugInReference = (IPlugIn)assembly.CreateInstance(type.FullName,
                    false, BindingFlags.CreateInstance, null, null, null, null);
            }

            // The configured name overrides whatever the plug-in calls itself. Help requests from
            // it are routed to the primary help plug-in.
            pid.PlugIn.Name = pid.Name;
            pid.PlugIn.Help +=new HelpEventHandler(OnHelpRequest);
            Trace.WriteLine(string.Format("Connecting PlugIn \"{0}\"", pid.Name));
            // Connect runs last; if it throws, the instance is dropped, so the next Load creates
            // and connects a new one.
            try
            {
                pid.PlugIn.Connect(krcModel);
            }
            catch
            {
                pid.plugInReference = null;
                throw;
            }
            Trace.WriteLine(string.Format("PlugIn \"{0}\" connected", pid.Name));
            return pid;
        }

        /// <summary>
        /// Throws InvalidOperationException before configuration exists, UnknownPlugInException for
        /// a missing name and InvalidPlugInException for a disabled entry. Only enabled, known
        /// entries are returned, loaded or not.
        /// </summary>
        PlugInData IPlugInLoader.this[string name]
        {
            get 
            {
                if (configReader.PlugIns == null)
                {
                    throw new InvalidOperationException("Loader not initialized");
                }
                PlugInData pid = configReader.PlugIns[name];
                if (pid == null)
                {
                    throw new UnknownPlugInException(name);
                }
                if (!pid.Enabled)
                {
                    throw new InvalidPlugInException(pid, Messages.PlugInDisabled, "PlugIn disabled");
                }                

                return pid;
            }
        }

        /// <summary>
        /// Returns a new array, so callers can reorder or change it without touching the configured
        /// collection.
        /// </summary>
        PlugInData[] IPlugInLoader.GetPlugIns(PlugInRole role)
        {
            if (configReader.PlugIns == null)
            {
                throw new InvalidOperationException("Loader not initialized");
            }
            PlugInCollection pic = configReader.PlugIns.GetRoleCollection(role);
            PlugInData[] result = new PlugInData[pic.Count];
            pic.CopyTo(result, 0);
            return result;
        }

        /// <summary>
        /// This function returns the primary plug-in of a role or <see langword="null"/> if there is no plug-in loaded 
        /// or this role is not specified in the <see cref="IPlugInLoader" />. The plug-in is not loaded at the function call.
        /// </summary>
        /// <param name="role">The role of which the displayable plug-in have to be get.</param>
        /// <returns>The primary Plug-In of this role or if there is no plug-in loaded or this role is 
        /// not spefified in the <see cref="IPlugInLoader" />, the return value is <see langword="null"/>. 
        /// The plug-in is not loaded at the function call.</returns>
        PlugInData IPlugInLoader.GetPrimaryPlugIn(PlugInRole role)
        {
            // Returns the first entry in the role collection that is flagged PrimaryRole, or null
            // when none is.
            if (configReader.PlugIns == null)
            {
                throw new InvalidOperationException("Loader not initialized");
            }
            foreach (PlugInData pid in configReader.PlugIns.GetRoleCollection(role))
            {
                if (pid.Role == role && pid.PrimaryRole)
                {
                    return pid;
                }
            }
            return null;
        }

        /// <summary>
        /// Maps each role to the entry last made current. It is created on the first
        /// SetCurrentPlugIn and is not cleared by Dispose.
        /// </summary>
        private Hashtable currentPlugIns;

        PlugInData IPlugInLoader.GetCurrentPlugIn(PlugInRole role)
        {
            return (this as IPlugInLoader).GetCurrentPlugIn(role, true);
        }

        /// <summary>
        /// With loadPrimary false, this returns null until an entry of that role is made current.
        /// With true, it falls back to the primary entry, which is neither recorded as current nor
        /// loaded.
        /// </summary>
        PlugInData IPlugInLoader.GetCurrentPlugIn(PlugInRole role, bool loadPrimary)
        {
            PlugInData pid = currentPlugIns != null ? (PlugInData)currentPlugIns[role] : null;
            if (pid == null)
            {
                if (loadPrimary)
                {
                    pid = (this as IPlugInLoader).GetPrimaryPlugIn(role);
                }
            }
            return pid;
        }

        void IPlugInLoader.SetCurrentPlugIn(IPlugIn plugin)
        {
            if (configReader == null || configReader.PlugIns == null)
            {
                throw new InvalidOperationException("Loader not initialized");
            }
            // The entry is found by its plug-in instance, so only instances created through Load
            // can be made current.
            PlugInData pid = configReader.PlugIns[plugin];
            if (pid == null)
            {
                throw new UnknownPlugInException(plugin.Name);
            }
            (this as IPlugInLoader).SetCurrentPlugIn(pid);
        }

        /// <summary>
        /// Entries are compared by reference. Setting the same entry again raises no event, so
        /// showing a plug-in twice fires CurrentPlugInChanged once.
        /// </summary>
        void IPlugInLoader.SetCurrentPlugIn(PlugInData pd)
        {
            if (currentPlugIns == null)
            {
                currentPlugIns = new Hashtable();
            }
            PlugInData pid = (PlugInData)currentPlugIns[pd.Role];
            if (pid != pd)
            {
                currentPlugIns[pd.Role] = pd;
                RaiseCurrentPlugInChanged(pd);
            }
        }
        #endregion

        #region Edit stuff

        private Hashtable _extensionMap;

        /// <summary>
        /// The map is built on first use and again after a module was added. Keys are upper case
        /// in the invariant culture; with duplicate extensions
        /// the last module listed wins.
        /// </summary>
        private Hashtable ExtensionMap
        {
            get
            {
                if (_extensionMap == null)
                {
                    _extensionMap = new Hashtable();
                    foreach (PlugInData pid in configReader.PlugIns)
                    {
                        if (pid.EditorData != null)
                        {
                            foreach (string extension in pid.EditorData.Extensions)
                            {
                                try
                                {
                                    // A null entry in Extensions throws on ToUpper and is skipped
                                    // by the empty catch, leaving the rest of the map intact.
                                    _extensionMap[extension.ToUpper(CultureInfo.InvariantCulture)] = pid;
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                    }
                }
                return _extensionMap;
            }
        }

        /// <summary>
        /// Get a <see cref="PlugIn" />, which is specified to edit files, which have this extension.
        /// </summary>
        /// <param name="extension">extsension for which type we to know the proper editor plug In</param>
        /// <returns>if there is a edit plugin for the ectension its PlugInData is returned, null otherwise</returns>
        PlugInData IPlugInLoader.GetEditorPlugIn(string extension)
        {
            // The lookup upper-cases the argument and strips all leading dots, so ".src" and "src"
            // both look up "SRC". Stored keys are not trimmed, so only extensions configured
            // without a dot can match. A null argument throws NullReferenceException.
            return (PlugInData)ExtensionMap[extension.ToUpper(CultureInfo.InvariantCulture).TrimStart(new char[] { '.' })];
        }
        #endregion

        #region CurrentPlugInChangedEvent

        /// <summary>
        /// The event is exposed only through the interface; the explicit accessors add to and
        /// remove from this private delegate.
        /// </summary>
        private CurrentPlugInChangedHandler currentPlugInChangedEvent;
        event CurrentPlugInChangedHandler IPlugInLoader.CurrentPlugInChanged
        {
            add
            {
                currentPlugInChangedEvent += value;
            }
            remove
            {
                currentPlugInChangedEvent -= value;
            }
        }
        private void RaiseCurrentPlugInChanged(PlugInData piData)
        {
            if (currentPlugInChangedEvent != null)
            {
                currentPlugInChangedEvent(piData);
            }
        }
        #endregion
        #endregion

        #region Event Handling
        /// <summary>
        /// Shows the primary help plug-in with the module, the key and "1" as parameters. Without a
        /// primary help entry, pid is null and ShowPlugInTest throws ArgumentNullException back to
        /// the plug-in that raised Help.
        /// </summary>
        private void OnHelpRequest(object sender, HelpEventArgs e)
        {
            PlugInData pid = (this as IPlugInLoader).GetPrimaryPlugIn(PlugInRole.Help);
            (this as IPlugInLoader).ShowPlugIn(pid, new object[] { e.Module, e.Key, "1" });
        }

        /// <summary>
        /// The sender is cast to IPlugIn and looked up in the configuration. The show is raised
        /// directly, without ShowPlugInTest, because the sender is already loaded. Failures are
        /// traced and not rethrown.
        /// </summary>
        private void OnShowRequest(object sender, ShowRequestEventArgs ea)
        {
            try
            {
                if (configReader.PlugIns == null)
                {
                    throw new InvalidOperationException("Loader not initialized");
                }
                PlugInData pid = configReader.PlugIns[((IPlugIn)sender)];
                RaiseShowPlugIn(pid, ea.Select);
            }
            catch (System.Exception exc)
            {
                if (TraceSwitches.General.TraceError)
                {
                    Trace.Fail("PlugInLoader OnShowRequest Failed", exc.Message);
                }
            }
        }
        #endregion
    }
}
