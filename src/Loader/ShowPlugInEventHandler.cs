/*
 * Declares the callback signature for handlers that take a sender and ShowPlugInEventArgs.
 */
namespace BelneVel.Loader
{
	public delegate void ShowPlugInEventHandler(object sender, ShowPlugInEventArgs ea);
}
