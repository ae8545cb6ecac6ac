/*
 * Frames byte payloads for sending and recovers them from an incoming byte stream. Encode writes
 * two SOB bytes, a 14-bit length split into two 7-bit bytes, the payload with bytes 0x04–0x0B
 * escaped, a negated 16-bit sum split the same way, and two EOB bytes. Decode feeds bytes one at a
 * time through a marking state machine that gathers a frame into deCoded. When the second EOB
 * arrives, the stage becomes Translate and TranslateCoded checks the layout, the length and the
 * checksum. Decoder state persists between Decode calls, so one frame may arrive across several
 * buffers.
 */
using System;
using System.Collections;
using System.Text;
using FenriLia.RTDevices;

namespace FenriLia.RTDevices.Channels
{
	/// <summary>
	/// Summary description for cProtocolFund_5566.
	/// </summary>
	public class cProtocolFund_5566 : cProtocolFund
	{

		/// <summary>
		/// Every value from ESC to MAXSRV lies in 0x04–0x0B, which is the range EncodeByte escapes;
		/// ESC_SHIFT moves an escaped byte to 0x0C–0x13, outside that range.
		/// </summary>
		public enum eConstants : byte
		{
			ESC			= 0x04,
			SOB			= 0x05,
			EOB			= 0x06,
			XON			= 0x07,
			XOFF		= 0x08,
			ESC_SHIFT	= 0x08,
			MAXSRV		= 0x0B,
		}
		#region Status Codes
		public enum eMarkErrors
		{
			None				= 0,
			Start_Instead_End	= 1,
			Start_Inside_Pack	= 2,
			End_Instead_Start	= 3,
			NoSecondStart		= 4,
			NoSecondEnd			= 5,
		}
	
		public enum eTransErrors
		{
			None					= 0,
			LengthReal_Greater		= 1,
			LengthReal_Smaller		= 2,
			CheckSum_Incorrect		= 3,
			Format_Error			= 4,
	
		}

		protected enum edeStages
		{
			Mark		= 0,
			Translate	= 1,
		}
		protected enum edeExpects
		{
			None		= 0,
			Start		= 1,
			DataByte	= 2,
			End			= 3,
		}
	
		#endregion

		# region Local Vars
	/// <summary>
	/// Running sum of the two length bytes and every encoded payload byte. FormHeader zeroes it and
	/// FormEnding negates it, so they must run in that order, once per frame.
	/// </summary>
	protected ushort		CheckSum_Encode;
	/// <summary>
	/// Raw bytes of the frame being gathered, from the first SOB through the second EOB; they are
	/// kept across Decode calls.
	/// </summary>
	protected ArrayList		deCoded				= new ArrayList();

	/// <summary>
	/// In Mark, bytes are gathered; Translate means a complete frame waits in deCoded for
	/// FinalizeDecode.
	/// </summary>
	edeStages				deStage;
	/// <summary>
	/// What the next byte in Mark should be; a mismatch records MarkError and restarts or drops the
	/// frame.
	/// </summary>
	edeExpects				deExpect;
	eMarkErrors				MarkError;
	eTransErrors			TransError;
		#endregion
		#region Functions
	public cProtocolFund_5566() : base()
	{
		ResetReader();
	}

		#region Adjust Decoder
	void ClearReader()
	{
		deCoded.Clear();
	}
	void ResetReader()
	{
		ClearReader();
	
		deStage	= edeStages.Mark;
		deExpect	= edeExpects.None;
		MarkError	= eMarkErrors.None;
		TransError	= eTransErrors.None;
	}

		#endregion

		#region Encoder
	protected virtual void FormHeader(ArrayList INBuffer,	out ArrayList Header)
	{
		try
		{
			byte	lsb = 0;
	
				Header				= new ArrayList();
				CheckSum_Encode	= 0;
			
				Header.Add((byte)eConstants.SOB);
				Header.Add((byte)eConstants.SOB);
	
			// Low 7 bits of the count, with bit 7 set. For 200 bytes this is 0x48|0x80 = 0xC8, and
			// the next byte is 1|0x80 = 0x81; counts above 16383 lose their high bits.
			lsb				= (byte)((INBuffer.Count & 0x7F) | 0x80);
	
				Header.Add(lsb);
				CheckSum_Encode	+= lsb;
			
			lsb				= (byte)(((INBuffer.Count >> 7) & 0x7F) | 0x80);
	
				Header.Add(lsb);
				CheckSum_Encode	+= lsb;
			}
			catch
			{
				Header					= null;
		}
	
	}
	protected virtual bool FormEnding(ArrayList DONEBuffer, out ArrayList Ending)
	{
		try
		{
			byte	b2send = 0;
				Ending						= new ArrayList();
	
				// Two's-complement negation, of which only 14 bits are sent; TranslateCoded
				// negates its own sum of the same wire bytes and compares the resulting pair.
				CheckSum_Encode				= (ushort)-CheckSum_Encode;
			b2send					= (byte)((CheckSum_Encode		) | 0x80);
	
				Ending.Add(b2send);
			// Like the first checksum byte, bit 7 is set, as the decoder expects, so the byte never
			// equals a control byte.
			b2send					= (byte)((CheckSum_Encode >>	7) | 0x80);
	
				Ending.Add(b2send);
				Ending.Add((byte)eConstants.EOB);
				Ending.Add((byte)eConstants.EOB);
	
			return true;
		}
		catch
		{
			Ending						= null;
	
			return	false;
		}
	}
	protected virtual void EncodeByte(byte InByte,  out ArrayList OutByte)
	{
		OutByte	= new ArrayList();
	
		byte b2send = 0;
	
		// A byte equal to a control value becomes ESC followed by the byte plus 8, so 0x05 goes
		// out as 0x04 0x0D. Both bytes count toward the checksum, matching what TranslateCoded
		// adds.
		if ((byte)0x04 <= InByte && InByte <= (byte)0x0B)
		{
			OutByte.Add((byte)eConstants.ESC);
			CheckSum_Encode	+= (byte)eConstants.ESC;
			b2send			= (byte)(InByte + (byte)eConstants.ESC_SHIFT);
		}
		else
		{
			b2send			= (byte)InByte;
					}
			OutByte.Add(b2send);
			CheckSum_Encode	+= b2send;
	}
	public override bool Encode(ArrayList INBuffer, ref ArrayList OUTBuffer, out ArrayList Remainder)
	{
		try
		{
			ArrayList	Local_Result	= new ArrayList();
			ArrayList	Local;
			bool		FormResult;
			Remainder	= new ArrayList();
			// Remainder starts as the whole input and loses each byte as it is encoded, so it ends
			// empty unless an exception intervenes.
			Remainder.AddRange(INBuffer);
	
			FormHeader(INBuffer, out Local);
			Local_Result.AddRange(Local);
	
			foreach(byte B in INBuffer)
			{
				EncodeByte(B, out Local);
				Local_Result.AddRange(Local);
				Remainder.Remove(B);
			}
	
			FormResult	= FormEnding(Local_Result, out Local);
			Local_Result.AddRange(Local);
			OUTBuffer.AddRange(Local_Result);
			return FormResult;
		}
		catch
		{
			Remainder	= null;
			return	false;
		}
	}
		#endregion

		#region Decoder
	/// <summary>
	/// Parses a gathered SOB SOB … EOB EOB frame into its payload; TransError reports the outcome,
	/// and on error the bytes decoded so far are returned.
	/// </summary>
	protected virtual ArrayList TranslateCoded()
	{
		UInt16	CheckSum		= 0;
		byte[]	Local_Array		= (byte[])deCoded.ToArray(typeof(byte));
		ArrayList	tmp_Result	= new ArrayList();
	
		CheckSum					= 0;
		TransError					= eTransErrors.None;
		int	i					= 0;
		for (int kk = 0; kk < 2; kk++)
		{
			if (Local_Array[i++] != (byte)eConstants.SOB)
			{
				TransError	= eTransErrors.Format_Error;
				return tmp_Result;
			}
		}
	
		UInt16		Length		= (UInt16)(Local_Array[i] & 0x7F);
					CheckSum	+= Local_Array[i++];
		Length					+= (UInt16)((UInt16)(Local_Array[i] & 0x7F) << 7);
					CheckSum	+= Local_Array[i++];
	
		TestConsoleOut("Считали длину " + Length.ToString());
	
		// Stops once the declared length is reached. An EOB met earlier means the declared length
		// exceeds the data received.
		while ((tmp_Result.Count < Length) && (i < Local_Array.Length))
		{
			TestConsoleOut("Обрабатываем байт " + Local_Array[i].ToString());
	
			if (Local_Array[i] == (byte)eConstants.EOB)
			{
				TransError		= eTransErrors.LengthReal_Smaller;
				return			tmp_Result;
			}
			// An escaped pair counts both wire bytes into the checksum, the ESC here and the
			// shifted byte below, and yields the original byte.
			if (Local_Array[i] == (byte)eConstants.ESC && Local_Array.Length > i)
			{
							CheckSum	+= Local_Array[i++];
				tmp_Result.Add((byte)(Local_Array[i]	-	(byte)eConstants.ESC_SHIFT));
			}
			else if (Local_Array.Length > i)
			{
				tmp_Result.Add(Local_Array[i]);
			}
			else
			{
				TransError		= eTransErrors.LengthReal_Greater;
				return			tmp_Result;
			}
			CheckSum			+= Local_Array[i];
			i++;
		}
	
		CheckSum					= (ushort)-CheckSum;
	
		byte CheckSumLSB	= (byte)(CheckSum	   | 0x80);
		byte CheckSumMSB	= (byte)((CheckSum >> 7) | 0x80);
	
		TestConsoleOut("Обрабатываем контрольную сумму: CheckSumLSB = " + CheckSumLSB.ToString() + "; CheckSumMSB = " + CheckSumMSB.ToString());
	
		// The two checksum bytes sit just before the two trailing EOBs, at fixed offsets from the
		// end.
		if (CheckSumLSB != Local_Array[Local_Array.Length - 4] ||
			CheckSumMSB != Local_Array[Local_Array.Length - 3])
		{
			TransError	= eTransErrors.CheckSum_Incorrect;
			return tmp_Result;
		}
		TransError		= eTransErrors.None;
		return tmp_Result;
	}
	/// <summary>
	/// Translates the frame, then returns the decoder to Mark and empties deCoded whether or not
	/// translation succeeded; only a clean frame is appended to OUTBuffer.
	/// </summary>
	protected virtual bool	FinalizeDecode(ref ArrayList OUTBuffer)
	{
		ArrayList	Local_Array	= TranslateCoded();
	
		deStage		= edeStages.Mark;
		deCoded.Clear();
	
		if ((byte)TransError == (byte)eTransErrors.None)
		{
			OUTBuffer.AddRange(Local_Array);
			return true;
		}
		else
		{
			return false;
		}
	}
	public override bool Decode(ArrayList INBuffer, ref ArrayList OUTBuffer, out ArrayList Remainder)
	{
		Remainder	= new ArrayList();
		Remainder.AddRange(INBuffer);
	
		foreach(byte B in INBuffer)
		{
			// A frame completed by the previous byte is translated before this byte is handled. On
			// success the method returns at once, leaving this byte and later ones in Remainder
			// for the next call.
			if ((byte)deStage == (byte)edeStages.Translate)
			{
				if (FinalizeDecode(ref OUTBuffer))
				{
					return true;
				}
			}
			Remainder.Remove(B);
	
		switch((byte)deStage)
		{
		case ((byte)edeStages.Mark):
			switch(B)
			{
			// A SOB met inside data or after a first EOB discards what was gathered and keeps this
			// SOB as the first of a new pair.
			case ((byte)eConstants.SOB)	:
					switch((byte)deExpect)
					{
						case ((byte)edeExpects.None)	:
							deExpect			= edeExpects.Start;
							deCoded.Add(B);
							break;
						case ((byte)edeExpects.Start)	:
							deExpect			= edeExpects.DataByte;
							deCoded.Add(B);
							break;
						case ((byte)edeExpects.DataByte)	:
							deExpect			= edeExpects.Start;
							MarkError			= eMarkErrors.Start_Inside_Pack;
							deCoded.Clear();
							deCoded.Add(B);
							break;
						case ((byte)edeExpects.End)	:
							deExpect			= edeExpects.Start;
							MarkError			= eMarkErrors.Start_Instead_End;
							deCoded.Clear();
							deCoded.Add(B);
							break;
					}
				break;
			// A first EOB inside data waits for a second, and two in a row complete the frame; an
			// EOB while idle is ignored.
			case ((byte)eConstants.EOB)	:
					switch((byte)deExpect)
					{
						case ((byte)edeExpects.None)	:
							deExpect			= edeExpects.None;
							break;
						case ((byte)edeExpects.Start)	:
							deExpect			= edeExpects.None;
							MarkError			= eMarkErrors.End_Instead_Start;
							deCoded.Clear();
							break;
						case ((byte)edeExpects.DataByte)	:
							deExpect			= edeExpects.End;
							deCoded.Add(B);
							break;
						case ((byte)edeExpects.End)	:
							deStage				= edeStages.Translate;
							deExpect			= edeExpects.None;
							deCoded.Add(B);
							break;
					}
				break;
			// Ordinary bytes are stored only inside a frame. After a lone SOB or a lone EOB they
			// abandon the frame, and while idle they are dropped.
			default:
				switch((byte)deExpect)
				{
				case ((byte)edeExpects.DataByte)	:
					deCoded.Add(B);
					break;
				case ((byte)edeExpects.Start)	:
					MarkError			= eMarkErrors.NoSecondStart;
					deStage				= edeStages.Mark;
					deExpect			= edeExpects.None;
					deCoded.Clear();
					break;
				case ((byte)edeExpects.End)	:
					deStage				= edeStages.Mark;
					MarkError			= eMarkErrors.NoSecondEnd;
					deExpect			= edeExpects.None;
					deCoded.Clear();
					break;
				}
				break;
			}
			break;
		default:
			break;
		}
		}
		// Handles a frame whose second EOB was the last byte of this buffer.
		if ((byte)deStage == (byte)edeStages.Translate)
		{
			return FinalizeDecode(ref OUTBuffer);
		}
		return false;
	}

		#endregion

		#endregion
}
}
