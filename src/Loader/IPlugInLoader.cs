using BelneVel.PlugIn;
using BelneVel.KRCModel.Commands;

namespace BelneVel.Loader
{
	/// <summary>
	/// Receives the plug-in description that became current.
	/// </summary>
	public delegate void CurrentPlugInChangedHandler(PlugInData piData);

	/// <summary>
	/// Loads, shows and looks up plug-ins by name or by description, and tracks the current plug-in
	/// per role. Load returns null when the plug-in is not found or cannot be loaded.
	/// </summary>
	public interface IPlugInLoader
	{
		#region Load PlugIn
		/// <summary>
		/// Lädt ein PlugIn.
		/// </summary>
		/// <param name="name">
		/// Der Name des PlugIns. Diese Name wird auf die Programmierung
		/// mit KRL-Befehlen zurueckgreifen.
		/// </param>
		/// <returns>
		/// PlugInData mit allgemeinen Daten für das entsprechende PlugIn
		/// falls dieses gefunden wurde. Wurde das PlugIn nicht gefunden
		/// oder konnte nicht ordnungsgemäß geladen werden wird null zurückgegeben.
		/// </returns>		
		PlugInData Load(string name);

		/// <summary>
		/// Lädt un PlugIn
		/// </summary>
		/// <param name="pid">Beschreibung für das zu ladende PlugIn</param>
		/// <returns>
		/// pid falls dieses geladen wurde.
		/// oder null falls dieses nicht geladen werden konnte.
		/// </returns>
		PlugInData Load(PlugInData pid);

		/// <summary>
		/// Looks up a plug-in description by its name.
		/// </summary>
		PlugInData this[string name] { get; }


		#endregion

		#region ShowPlugIn
		/// <summary>
		/// Zeigt ein PlugIn.
		/// </summary>
		/// <param name="name">Name des PlugIns</param>
		void ShowPlugIn(string name);

		/// <summary>
		/// Zeigt ein PlugIn.
		/// </summary>
		/// <param name="pid">Beschreibung des PlugIns</param>
		void ShowPlugIn(PlugInData pid);

		/// <summary>
		/// Zeigt ein PlugIn mit entsprechenden Parametern.
		/// </summary>
		/// <param name="name">Name des PlugIns</param>
		/// <param name="parameter">Parameters</param>
		void ShowPlugIn(string name, object[] parameter);

		/// <summary>
		/// Zeigt ein PlugIn mit entsprechenden Parametern.
		/// </summary>
		/// <param name="pid">Beschreibung des PlugIns</param>
		/// <param name="parameter">Parameters</param>
		void ShowPlugIn(PlugInData pid, object[] parameter);

		/// <summary>
		/// Zeigt ein PlugIn.
		/// </summary>
		/// <param name="name">Name des PlugIns</param>
		void ShowPlugIn(string name, KRCModel.Commands.CommandIdentifyer command);

		/// <summary>
		/// Zeigt ein PlugIn.
		/// </summary>
		/// <param name="pid">Beschreibung des PlugIns</param>
		void ShowPlugIn(PlugInData pid, KRCModel.Commands.CommandIdentifyer command);

		/// <summary>
		/// Zeigt ein PlugIn.
		/// </summary>
		/// <param name="name">Name des PlugIns</param>
		void ShowPlugIn(string name, bool select);

		/// <summary>
		/// Zeigt ein PlugIn.
		/// </summary>
		/// <param name="pid">Beschreibung des PlugIns</param>
		void ShowPlugIn(PlugInData pid, bool select);

		/// <summary>
		/// Zeigt ein PlugIn mit entsprechenden Parametern.
		/// </summary>
		/// <param name="name">Name des PlugIns</param>
		/// <param name="parameter">Parameters</param>
		void ShowPlugIn(string name, object[] parameter, bool select);

		/// <summary>
		/// Zeigt ein PlugIn mit entsprechenden Parametern.
		/// </summary>
		/// <param name="pid">Beschreibung des PlugIns</param>
		/// <param name="parameter">Parameters</param>
		void ShowPlugIn(PlugInData pid, object[] parameter, bool select);

		/// <summary>
		/// Zeigt ein PlugIn.
		/// </summary>
		/// <param name="name">Name des PlugIns</param>
		void ShowPlugIn(string name, KRCModel.Commands.CommandIdentifyer command, bool select);

		/// <summary>
		/// Zeigt ein PlugIn.
		/// </summary>
		/// <param name="pid">Beschreibung des PlugIns</param>
		void ShowPlugIn(PlugInData pid, KRCModel.Commands.CommandIdentifyer command, bool select);

		#endregion

		#region Retrieve PlugIns by Role
		/// <summary>
		/// Liefert die registrierten PlugIns für eine Rolle
		/// </summary>
		PlugInData[] GetPlugIns(PlugInRole role);

		/// <summary>
		/// Liefert das primäre PlugIn für eine Rolle.
		/// </summary>
		/// <param name="role">Rolle des zu liefernden PlugIn</param>
		PlugInData GetPrimaryPlugIn(PlugInRole role);

		/// <summary>
		/// Returns the editor plug-in registered for a file extension.
		/// </summary>
		PlugInData GetEditorPlugIn(string extension);
		#endregion

		#region Current PlugIn
		/// <summary>
		/// Liefert das aktuelle PlugIn für eine Rolle
		/// </summary>
		PlugInData GetCurrentPlugIn(PlugInRole role);

		/// <summary>
		/// Liefert das aktuelle PlugIn für eine Rolle
		/// </summary>
		PlugInData GetCurrentPlugIn(PlugInRole role, bool loadPrimary);

		/// <summary>
		/// Makes the given loaded plug-in the current one for its role.
		/// </summary>
		void SetCurrentPlugIn(IPlugIn plugin);

		/// <summary>
		/// Makes the described plug-in the current one for its role.
		/// </summary>
		void SetCurrentPlugIn(PlugInData pid);

		/// <summary>
		/// Raised when the current plug-in changes. Handlers get the new plug-in's description.
		/// </summary>
		event CurrentPlugInChangedHandler CurrentPlugInChanged;
		#endregion

	}
}
