/*
 * Runs a background channel on cMessageTransmitter's thread, moving messages between its queues
 * and a hardware port through a protocol. Each thread step calls BackThreadStep, which runs
 * ReadStep and WriteStep in the configured order. ReadStep reads bytes, decodes them and enqueues
 * messages on qToRead. WriteStep dequeues from qToWrite, encodes and writes. Connection mode
 * decides, through the thread hooks, whether the port opens once per run or once per step.
 * Configuration setters are ignored while the thread runs, so the channel must be set up before
 * Launch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace FenriLia.RTDevices
{
    public class cthChannel : cMessageTransmitter
    {
        private IHardWarePort _Port;
        private cProtocolFund _Protocol;
        /// <summary>
        /// alInCoded holds received bytes not yet decoded and keeps any remainder between steps.
        /// alInNotCoded holds the decoded bytes of one message. The out pair works the same way for
        /// writing.
        /// </summary>
        private ArrayList alInNotCoded;
        private ArrayList alInCoded;
        private ArrayList alOutNotCoded;
        private ArrayList alOutCoded;
        private eErrors _ErrorState;
        private eTypesActSequence _ActSequence;
        private eTypesActLogic _ActLogic;
        private eTypesConnection _Connection;
        private eTypesWriteSequence _WriteSeq;

        /// <summary>
        /// Each lock guards one property group, covering single reads and writes of those fields.
        /// </summary>
        object lockerPort = new object();
        object lockerProtocol = new object();
        object lockerErrors = new object();
        object lockerTypesCha = new object();
        object lockerIsOpen = new object();
        object lockerFlags = new object();
        object lockerTimeout = new object();

        protected override void FillNameID()
        {
            base.FillNameID();
            this._Name = "Channel";
        }

        //Объекты канала
        //
        protected IHardWarePort Port
        {
            get { lock (lockerPort) { return _Port; } }
            set { lock (lockerPort) { _Port = value; } }
        }
        protected cProtocolFund Protocol
        {
            get { lock (lockerProtocol) { return _Protocol; } }
            set { lock (lockerProtocol) { _Protocol = value; } }
        }

        //Состояние емкого канала
        //
        public eErrors Error
        {
            // Reading Error returns the stored error and resets it to None, so two reads in a row
            // give the error and then None. ErrorPut reads it without clearing.
            get { lock (lockerErrors) { var tmp = _ErrorState; _ErrorState = eErrors.None; return tmp; } }
        }
        protected eErrors ErrorPut
        {
            get { lock (lockerErrors) { return _ErrorState; } }
            set { lock (lockerErrors) { _ErrorState = value; } }
        }

        //Типизации
        //
        public enum eErrors { None, Transaction_Error, Connection_Error, Disconnection_Error };
        public enum eTypesActSequence { ReadThenWrite, WriteThenRead, None };
        public enum eTypesActLogic { TransactionLike, Independent, None };
        public enum eTypesConnection { Accidental, Permanent, None };
        public enum eTypesWriteSequence { AllAvailAtOnce, OneByOne, None };

        /// <summary>
        /// Each setter silently ignores the new value while the thread runs, so these settings only
        /// change before Launch or after Stop.
        /// </summary>
        public eTypesActSequence ActSequence { get { lock (lockerTypesCha) return _ActSequence; } set { lock (lockerTypesCha) if (!IsThreadRun) _ActSequence = value; } }
        public eTypesActLogic ActLogic { get { lock (lockerTypesCha) return _ActLogic; } set { lock (lockerTypesCha) if (!IsThreadRun) _ActLogic = value; } }
        public eTypesConnection Connection { get { lock (lockerTypesCha) return _Connection; } set { lock (lockerTypesCha) if (!IsThreadRun) _Connection = value; } }
        public eTypesWriteSequence WriteSeq { get { lock (lockerTypesCha) return _WriteSeq; } set { lock (lockerTypesCha) if (!IsThreadRun) _WriteSeq = value; } }

        //Регуляторы канала
        //
        bool _IsOpen;

        //IsOpen на первый взгляд лишний flag
        //почему? нельзя гарантированно сказать, что когда-то вдруг где-то не откроют порт (например сетевой) и не сопроводят в журнал
        //а так, будет открыто флажком, в мониторинге видно, модуль есть - работает = гарантия в мониторинге,
        //если порт (или сокет) закрыть и не сообщить в иофрмации, то модуль в мониторинге будет не работать, но по-прежнему будет работать рабочим классом
        //однако это показывает код классов - проверка
        //
        public bool IsOpen { get { lock (lockerIsOpen) return _IsOpen && Port.IsOpen(); } }

        /// <summary>
        /// Raw flag, set from the result of Port.Open and cleared only after Close succeeds. IsOpen
        /// also requires Port.IsOpen(), so a connection dropped by the peer shows as closed.
        /// </summary>
        protected bool IsOpenPut
        {
            get { lock (lockerIsOpen) return _IsOpen; }
            set { lock (lockerIsOpen) _IsOpen = value; }
        }

        bool _flagSent;
        bool _flagReceived;

        /// <summary>
        /// WriteStep sets flagSent after a successful port write, and ReadStep sets flagReceived
        /// after a decoded message. BackThreadStep clears both around each step, so they describe
        /// only the current transaction.
        /// </summary>
        protected bool flagSent { get { lock (lockerFlags) return _flagSent; } set { lock (lockerFlags) _flagSent = value; } }
        protected bool flagReceived { get { lock (lockerFlags) return _flagReceived; } set { lock (lockerFlags) _flagReceived = value; } }

        //Таймауты
        //
        protected TimeSpan _Timeout_write;
        protected TimeSpan _Timeout_read;
        protected TimeSpan _Timeout_connect;
        /// <summary>
        /// Timeout_write limits how long a TransactionLike step retries writing, and Timeout_read
        /// limits how long it polls for a reply. Sets are ignored while the thread runs.
        /// </summary>
        public TimeSpan Timeout_write { get { lock (lockerTimeout) return _Timeout_write; } set { lock (lockerTimeout) if (!IsThreadRun) _Timeout_write = value; } }
        public TimeSpan Timeout_read { get { lock (lockerTimeout) return _Timeout_read; } set { lock (lockerTimeout) if (!IsThreadRun) _Timeout_read = value; } }
        public TimeSpan Timeout_connect { get { lock (lockerTimeout) return _Timeout_connect; } set { lock (lockerTimeout) if (!IsThreadRun) _Timeout_connect = value; } }







        /// <summary>
        /// Defaults are Permanent connection, WriteThenRead, TransactionLike and OneByOne, with 2 s
        /// read and write limits. Port and Protocol stay null until Reset supplies them.
        /// </summary>
        private void Defaults() //для удобства и централизации
        {
            Port = null;
            Protocol = null;
            alInNotCoded = new ArrayList();
            alInCoded = new ArrayList();
            alOutNotCoded = new ArrayList();
            alOutCoded = new ArrayList();
            Connection = eTypesConnection.Permanent;
            ActSequence = eTypesActSequence.WriteThenRead;
            ActLogic = eTypesActLogic.TransactionLike;
            WriteSeq = eTypesWriteSequence.OneByOne;
            flagReceived = false;
            flagSent = false;
            IsOpenPut = false;
            ThreadTimeout = TimeSpan.FromMilliseconds(20*1000);
            Timeout_read = TimeSpan.FromMilliseconds(2000);
            Timeout_write = TimeSpan.FromMilliseconds(2000);
            Timeout_connect = TimeSpan.FromMilliseconds(20 * 1000);
        }

        public cthChannel(IHardWarePort InPort, cProtocolFund InProtocol)
        {
            Defaults();
            Reset(InPort, InProtocol);
        }

        /// <summary>
        /// A running thread is stopped first, so the port and protocol are not swapped while steps
        /// use them. Both must be non-null before Launch, because the thread hooks call them
        /// without checks.
        /// </summary>
        public void Reset(IHardWarePort InPort, cProtocolFund InProtocol)
        {
            if (IsThreadRun == true) Stop();
            Port = InPort;
            Protocol = InProtocol;
            InPort = null;
            InProtocol = null;
        }
        /// <summary>
        /// If the thread is already running, Launch stops it and starts it again. When that stop
        /// fails, nothing is launched and the result is false, and any exception also gives false.
        /// </summary>
        public bool Launch()
        {
            try
            {
                if (IsThreadRun == true)
                {
                    TestConsoleOut("open. Поток уже работает (Порт уже открыт). Закрываю");
                    if (Stop()) TestConsoleOut("open. Поток работал. Закрыл");
                    else { TestConsoleOut("open. Поток работал. НЕ УДАЛОСЬ ЗАКРЫТЬ"); return false; }
                }
                TestConsoleOut("open. Запускаю поток (открываю порт)");
                if (LaunchThread()) { TestConsoleOut("open. Поток запущен"); return true; }
                else { TestConsoleOut("open. Поток НЕ УДАЛОСЬ ЗАПУСТИТЬ. Порт НЕ ОТКРЫТ"); return false; }
            }
            catch (Exception e)
            {
                TestConsoleOut("open. ОЙ " + e.Message);
                return false;
            }
        }
        /// <summary>
        /// Returns true unless StopThread throws. Stop itself never touches the port.
        /// </summary>
        public bool Stop()
        {
            try
            {
                TestConsoleOut("close. Чтобы закрыться, надо остановить поток. Закрываю");
                StopThread();
                return true;
            }
            catch
            {
                TestConsoleOut("close. ОЙ");
                return false;
            }
        }
        void ReadStep()
        {
            ArrayList al;
            // The bool result is not used. Both a null list (TCP with no data) and an empty list
            // (serial with no data) lead to no decoding.
            Port.Read(out al);
            String s;
            if (al != null) 
            {
                s = "";
                for (int i = 0; i < al.Count; i++) s += "|" + ((byte)al[i]).ToString();
            }
            else s = "Empty";
            TestConsoleOut(";" + s + ";read");
            if (al != null)
            {
                { alInCoded.AddRange(al); }
                while (alInCoded.Count > 0)
                {
                    TestConsoleOut("Обработка протоколом. Decode");
                    // The out argument replaces alInCoded with the remainder, and the loop ends
                    // once the protocol has consumed everything. For example, 3 bytes through
                    // cProtocolFund_Byte take three passes and give three one-byte messages, while
                    // the base protocol takes one pass and gives one 3-byte message.
                    if (Protocol.Decode(alInCoded, ref alInNotCoded, out alInCoded))
                    {
                        cMessage Message;
                        Message = new cMessage(this, new cObject(), alInNotCoded);
                        // Read takes the same lock on the caller's thread.
                        lock (qToRead) qToRead.Enqueue(Message);
                        flagReceived = true;
                        TestConsoleOut(";" + Message + ";DECODED");
                        // Cleared so the next decoded message starts empty.
                        alInNotCoded.Clear();
                    }
                    if (Protocol.Error != cProtocolFund.eErrors.None)
                        TestConsoleOut("Ошибка при распаковке " + Protocol.Error);
                    TestConsoleOut("Обработка протоколом (Decode) закончена");
                }
            }
        }
        /// <summary>
        /// With OneByOne exactly one message is taken per call; with AllAvailAtOnce the loop drains
        /// the queue. A message is taken only when the queue holds one; otherwise it is null, which
        /// is tolerated.
        /// </summary>
        void WriteStep()
        {
            // None is rejected here, so a misconfigured channel fails on its first write.
            if (WriteSeq == eTypesWriteSequence.None) throw new Exception("WriteSeq not initiallized");
            do 
            { 
                cMessage Mess;
                lock (qToWrite) Mess = qToWrite.Count > 0 ? qToWrite.Dequeue() : null;
                TestConsoleOut((Mess != null ? Mess.ToString() : "Empty") + ";;From Queue");
                if (Mess != null)
                {
                    ArrayList alToWrite = Mess.ToArrayList();
                    // An empty message writes nothing and leaves flagSent unchanged.
                    if (alToWrite.Count > 0)
                    {
                        alOutNotCoded.AddRange(alToWrite);
                        TestConsoleOut("Обработка протоколом. Encode");
                        // The remainder replaces alOutNotCoded; with the base Encode it is empty.
                        if (Protocol.Encode(alOutNotCoded, ref alOutCoded, out alOutNotCoded))
                        {
                            String s = "";
                            if (Port.Write(alOutCoded))
                            {
                                for (int i = 0; i < alOutCoded.Count; i++) s += "|" + ((byte)alOutCoded[i]).ToString();
                                flagSent = true;
                            }
                            else s = "Error While Writeing to port";
                            TestConsoleOut(s + ";;Coded to port");
                            // alOutCoded is cleared whether or not the port accepted it, so a
                            // failed write is not repeated and flagSent stays false.
                            alOutCoded.Clear();
                        }
                        TestConsoleOut("Обработка протоколом (Encode) закончена");
                    }
                }
            } while ((WriteSeq != eTypesWriteSequence.OneByOne) && (qToWrite.Count > 0));
        }

        /// <summary>
        /// Permanent opens the port once for the whole run, and the thread only starts if IsOpen is
        /// then true. A FenriLiaException from Open, such as a failed TCP ping, is stored as
        /// Connection_Error. Accidental opens nothing here.
        /// </summary>
        protected override bool InitThreadRun()
        {
            base.InitThreadRun();
            switch (Connection)
            {
                case eTypesConnection.Accidental:
                    TestConsoleOut("выбрано разовое соединение. При запуске потока не открываем порт");
                    return base.InitThreadRun();
                case eTypesConnection.Permanent:
                    TestConsoleOut("выбрано постоянное соединение. При запуске потока открываем порт");
                    // ATTENTION "DEPENDENCY INJECTION"
                    try
                    {
                        IsOpenPut = Port.Open();
                        return IsOpen;
                    }
                    catch (FenriLiaException)
                    {
                        _ErrorState = eErrors.Connection_Error;
                        return false;
                    }
                default:
                    throw new Exception("Incorrect \"Connection\" property state");
            }
        }
        /// <summary>
        /// Accidental opens the port at the start of every step and returns false, skipping
        /// base.InitThreadStep, when that fails. Permanent falls through to the base hook.
        /// </summary>
        protected override bool InitThreadStep()
        {
            switch (Connection)
            {
                case eTypesConnection.Accidental:
                    TestConsoleOut("выбрано разовое соединение. В начале шага открываем порт");
                    IsOpenPut = Port.Open();
                    if (!IsOpen)
                    {
                        TestConsoleOut(" Не удалось открыть порт.");
                        return false;
                    }
                    return true;
                case eTypesConnection.Permanent:
                    TestConsoleOut("выбрано постоянное соединение. В начале шага не открываем порт");
                    break;
                default:
                    throw new Exception("Incorrect \"Connection\" property state");
            }
            return base.InitThreadStep();
        }
        /// <summary>
        /// Accidental closes the port after every step and throws if Close returns false. The TCP
        /// port returns false when it has no socket.
        /// </summary>
        protected override void FinalizeThreadStep()
        {
            switch (Connection)
            {
                case eTypesConnection.Accidental:
                    TestConsoleOut("выбрано разовое соединение. В конце шага закрываем порт");
                    // ATTENTION "DEPENDENCY INJECTION"
                    if (Port.Close()) IsOpenPut = false;
                    else throw new Exception("Port has not been closed by the instruction;");
                    break;
                case eTypesConnection.Permanent:
                    TestConsoleOut("выбрано постоянное соединение. В конце шага не закрываем порт");
                    break;
                default:
                    throw new Exception("Incorrect \"Connection\" property state");
            }
            base.FinalizeThreadStep();
        }
        /// <summary>
        /// Permanent closes the port when the run ends. IsOpenPut is cleared only if Close reports
        /// success.
        /// </summary>
        protected override void FinalizeThreadRun()
        {
            switch (Connection)
            {
                case eTypesConnection.Accidental:
                    TestConsoleOut("выбрано разовое соединение. На выходе из потока порт не трогаем");
                    break;
                case eTypesConnection.Permanent:
                    TestConsoleOut("выбрано постоянное соединение. На выходе из потока закрываем порт");
                    if (Port.Close()) IsOpenPut = false;
                    break;
                default:
                    throw new Exception("Incorrect \"Connection\" property state");
            }
            base.FinalizeThreadRun();
        }
        /// <summary>
        /// ActLogic None throws, and so does ActSequence None. Independent runs both halves once.
        /// TransactionLike runs the second half only if the first half succeeded, retrying it until
        /// it succeeds or its timeout passes.
        /// </summary>
        protected override void BackThreadStep()
        {
            if (ActLogic != eTypesActLogic.None)
            {
                switch (ActSequence)
                {
                    case eTypesActSequence.ReadThenWrite:
                        // flagSent is cleared after reading, so only a write made in this step
                        // counts.
                        ReadStep(); flagSent = false;
                        switch (ActLogic)
                        {
                            case eTypesActLogic.Independent:
                                WriteStep();
                                break;
                            case eTypesActLogic.TransactionLike:
                                // If nothing was received, no write happens and ErrorPut keeps its
                                // earlier value.
                                if (flagReceived)
                                {
                                    DateTime timeout = DateTime.Now;
                                    while (!flagSent)
                                    {
                                        WriteStep();
                                        Thread.Sleep(SleepDuration);
                                        // WriteStep always runs at least once before the time
                                        // check. With an empty write queue and the default 2000
                                        // ms, the loop repeats until more than 2 s have passed and
                                        // then records Transaction_Error.
                                        if (DateTime.Now - timeout > Timeout_write) break;
                                    }
                                    if (flagSent) ErrorPut = eErrors.None;
                                    else { TestConsoleOut("Ошибка записи в транзакции"); ErrorPut = eErrors.Transaction_Error; }
                                }
                                break;
                        }
                        flagReceived = false;
                        break;
                    case eTypesActSequence.WriteThenRead:
                        // flagReceived is cleared after writing, so only a reply read in this step
                        // counts. Under the default settings, one queued message is written per
                        // step and replies are polled for up to Timeout_read.
                        WriteStep(); flagReceived = false;
                        switch (ActLogic)
                        {
                            case eTypesActLogic.Independent:
                                ReadStep();
                                break;
                            case eTypesActLogic.TransactionLike:
                                if (flagSent)
                                {
                                    DateTime timeout = DateTime.Now;
                                    while (!flagReceived)
                                    {
                                        ReadStep();
                                        Thread.Sleep(SleepDuration);
                                        // The time is checked after each ReadStep and sleep. A
                                        // reply that is decoded on the last pass still counts as
                                        // success.
                                        if (DateTime.Now - timeout > Timeout_read) break;
                                    }
                                    if (flagReceived) ErrorPut = eErrors.None;
                                    else { TestConsoleOut("Ошибка чтения в транзакции"); ErrorPut = eErrors.Transaction_Error; }
                                }
                                break;
                        }
                        // Cleared so the next step starts without a stale send.
                        flagSent = false;
                        break;
                    default:
                        throw new Exception("Incorrect \"ActSequence\" property state");
                }
            }
            else throw new Exception("Incorrect \"ActLogic\" property state");
        }
    }
}
