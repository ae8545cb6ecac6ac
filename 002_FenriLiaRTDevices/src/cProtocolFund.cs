/*
 * Base protocol that passes data through unchanged. Encode and Decode append the whole input to
 * the output and return an empty remainder, and subclasses override them to frame or split data.
 * Stage fields start at their empty values. Of this state, the channel in shown code reads only
 * Error, after each decode.
 */
using System.Collections;
using System.Net.Sockets;

namespace FenriLia.RTDevices
{
    public class cProtocolFund :
        cLoggedObject
    {
        protected override void FillNameID()
        {
            base.FillNameID();
            this._Name += ".Protocol";
        }

        // Вперёд (запись)
        public enum eCodeStage { deEmpty, deInProcess, deReady, enEmpty, enInProcess, enReady };

        //Бэкворд (чтение)
        public enum eErrors { PackNotFinished, FormatError, CheckSumError, None };
        public eErrors Error = eErrors.None;

        public eCodeStage enCodeStage;
        public eCodeStage deCodeStage;
        public cProtocolFund()
        {
            enCodeStage = eCodeStage.enEmpty;
            deCodeStage = eCodeStage.deEmpty;
        }

        /// <summary>
        /// Callers replace their input buffer with Remainder. An empty remainder means everything
        /// was consumed, and null marks a failure.
        /// </summary>
        public virtual bool Encode(ArrayList INBuffer, ref ArrayList OUTBuffer, out ArrayList Remainder)
        {
            try 
            {
                OUTBuffer.AddRange(INBuffer);
                Remainder = new ArrayList();
                Remainder.Clear();
                return true;
            }
            catch { Remainder = null; return false; }
        }
        public virtual bool Decode(ArrayList INBuffer, ref ArrayList OUTBuffer, out ArrayList Remainder)
        {
            try
            {
                OUTBuffer.AddRange(INBuffer);
                Remainder = new ArrayList();
                Remainder.Clear();
                return true;
            }
            catch { Remainder = null; return false; }
        }
    }
}
