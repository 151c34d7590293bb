/*
 * Delegate signature for handlers that receive a sender and an eventArgsLog.
 */
using System.Net.Sockets;

namespace BririVik
{
	public delegate void eventHandlerLog (object sender, eventArgsLog e);
}
