/*
 * Contract for a hardware port: initialize with string arguments, open, close, and exchange
 * ArrayList buffers.
 */
using System.Collections;

namespace FenriLia.RTDevices
{
	/// <summary>
	/// Summary description for IHardWarePort.
	/// </summary>
	public interface IHardWarePort
	{
			bool		IsOpen();

			bool		Init(params string[] list);

			bool		Open();
			bool		Close();

			bool		Write(ArrayList Input);
			bool		Read(out ArrayList Output);
	}
}
