/*
 * Provides the base types for threaded device blocks that pass byte messages between endpoints.
 * cObject holds a one-time ID and a name that each subclass builds in its FillNameID override, and
 * cLoggedObject adds trace lines timed from the object's creation. cAddress and cMessage pair a
 * From and To endpoint with a copied byte body. cThreadedBlock runs a background loop of
 * InitThreadStep, BackThreadStep and FinalizeThreadStep while IsThreadRun is set, and derived
 * classes must call LaunchThread before any step runs and StopThread to end it. The queue
 * subclasses put Write and Read around two queues that a concrete BackThreadStep drains and fills.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;



namespace FenriLia
{

    namespace RTDevices
    {

        /// <summary>
        /// Thrown by the ID setter when an ID is assigned a second time.
        /// </summary>
        public class FenriLiaException : Exception
        {
            /// <summary>
            /// The text becomes the exception's Message.
            /// </summary>
            public FenriLiaException(string _Message) : base(_Message) { }
        }

        /// <summary>
        /// Корневой класс всего.
        /// ID и Name Только для чтения (readonly)
        /// присваиваются один раз и где-то один раз
        /// </summary>
        public class cObject
        {
            /// <summary>
            /// Stays true from construction until the first assignment through the ID setter.
            /// </summary>
            private bool _IsNew;
            /// <summary>
            /// Флаг присваивания ID
            /// </summary>
            public bool IsNew
            {
                get
                {
                    return this._IsNew;
                }
            }

            /// <summary>
            /// FillNameID writes this field directly, which does not clear _IsNew, so a subclass's
            /// built-in ID can still be replaced once through the setter.
            /// </summary>
            protected int _ID; //ID

            /// <summary>
            /// Собственно искомое ID
            /// </summary>
            public int ID
            {
                get
                {
                    return _ID;
                }
                // The first assignment wins, and any later one throws, including one that repeats
                // the same value.
                set
                {
                    /*
                     * ID можно присвоить только один раз, пока _IsNew истинно,
                     * после присваивания _IsNew сбрасывается
                     * соответственно переустановить этот конкретный  ID нельзя
                     * */
                    if (_IsNew)
                    {
                        _ID = value;
                        // Clearing the flag here is what makes every later assignment fall into
                        // the throw branch.
                        _IsNew = false;
                    }
                    else throw new FenriLiaException("The ID cannot be assigned due to it has been already assigned");
                }
            }

            /// <summary>
            /// Subclasses build this by appending to the base value in their FillNameID overrides.
            /// </summary>
            protected string _Name; //Name

            public string Name
            {
                get
                {
                    return _Name;
                }
            }

            /// <summary>
            /// Called from the constructor, so an override runs before the derived constructor
            /// body. Overrides call the base first and then append, giving names such as "Logged
            /// Object..Address" for cAddress.
            /// </summary>
            protected virtual void FillNameID()
            {
                _Name = ".";
                _ID = 0;
            }

            /// <summary>
            /// The virtual call comes before the flag is set, so an override that assigns through
            /// the ID setter would see _IsNew still false and throw.
            /// </summary>
            public cObject()
            {
                this.FillNameID();
                this._IsNew = true;
            }

            public cObject(int NewID)
                : this()
            {
                // This uses the one-time setter, so an object built with an ID rejects any later
                // ID assignment with FenriLiaException.
                this.ID = NewID;
            }

            /// <summary>
            /// The name passed in replaces the one FillNameID produced. The ID is already locked by
            /// the chained constructor.
            /// </summary>
            public cObject(int NewID, string NewName)
                : this(NewID)
            {
                this._Name = NewName;
            }

            public override string ToString()
            {
                // For a default object this gives "(0).", since FillNameID sets ID 0 and name ".".
                return "(" + ID.ToString() + ")" + Name;
            }
        }


        /// <summary>
        /// Keeps one value of type TT behind a lock object that callers can swap or share. Several
        /// instances built with the same locker serialize against each other.
        /// </summary>
        public class cLockedObject<TT> : cObject
        {
            /// <summary>
            /// Read and written only under locker, so Get and Set never interleave for threads that
            /// share the same locker.
            /// </summary>
            private TT Value;
            /// <summary>
            /// Passing null as the locker makes every later Get, Set, SetLocker and GetLocker throw
            /// ArgumentNullException, because lock rejects a null reference.
            /// </summary>
            private object locker;

            public TT Get()
            {
                lock (locker)
                {
                    return Value;
                }
            }

            /// <summary>
            /// For a reference type TT, only the reference is stored. Changes made later through
            /// that reference happen outside this lock.
            /// </summary>
            public void Set(TT NewValue)
            {
                lock (locker)
                {
                    Value = NewValue;
                }
            }

            /// <summary>
            /// The swap happens under the old locker. A thread already waiting on the old locker
            /// still enters it after the swap, while new callers lock the new one.
            /// </summary>
            public void SetLocker(Object NewLocker)
            {
                lock (locker)
                {
                    locker = NewLocker;
                }
            }

            public Object GetLocker()
            {
                lock (locker)
                {
                    return locker;
                }
            }

            /// <summary>
            /// Each instance gets its own private locker unless one is given.
            /// </summary>
            public cLockedObject()
                : base()
            {
                locker = new object();
            }

            /// <summary>
            /// The value is set in the constructor, before the object is shared, so no lock is
            /// taken.
            /// </summary>
            public cLockedObject(TT InitValue)
                : this()
            {
                Value = InitValue;
            }

            /// <summary>
            /// Lets several objects share one lock, as described on the locker field.
            /// </summary>
            public cLockedObject(Object NewLocker)
                : base()
            {
                locker = NewLocker;
            }

            public cLockedObject(TT InitValue, object NewLocker)
                : this(NewLocker)
            {
                Value = InitValue;
            }

        }


        /// <summary>
        /// Adds trace output to the console, to a shared StreamWriter, or to both. Both are off by
        /// default, and each line is stamped with the time since creation.
        /// </summary>
        public class cLoggedObject : cObject
        {
            bool _TestMode_Console;
            /// <summary>
            /// TestConsoleOut subtracts this from DateTime.Now to get the elapsed time at the start
            /// of each trace line.
            /// </summary>
            protected DateTime dtBirthDateTime; //DateTime-объект содержащий секунды создания объекта
            bool _TestMode_File;
            StreamWriter _swTest;


            /// <summary>
            /// Guards both test-mode flags, so reading one flag blocks while the other is being
            /// set.
            /// </summary>
            object lockerTest = new object();
            /// <summary>
            /// Can be replaced through NewLockerFile so that objects writing to one StreamWriter
            /// share one lock.
            /// </summary>
            object lockerFile = new object();

            /// <summary>
            /// Gives "Logged Object." after the base sets ".". Later subclasses append to this.
            /// </summary>
            protected override void FillNameID()
            {
                base.FillNameID();
                this._Name = "Logged Object.";
            }

            public cLoggedObject()
                : base()
            {
                this.TestMode_Console = false;
                this.TestMode_File = false;
                this.dtBirthDateTime = DateTime.Now; //DateTime-объект содержащий секунды создания объекта
            }

            public bool TestMode_Console
            {
                get
                {
                    lock (lockerTest)
                    {
                        return _TestMode_Console;
                    }
                }
                set
                {
                    lock (lockerTest)
                    {
                        _TestMode_Console = value;
                    }
                }
            }

            public bool TestMode_File
            {
                get
                {
                    lock (lockerTest)
                    {
                        return _TestMode_File;
                    }
                }
                set
                {
                    lock (lockerTest)
                    {
                        _TestMode_File = value;
                    }
                }
            }
            /// <summary>
            /// The getter and setter take no lock. Set a shared locker before any thread starts
            /// logging, so writers agree on which object they lock.
            /// </summary>
            public object NewLockerFile
            {
                get
                {
                    return lockerFile;
                }
                set
                {
                    lockerFile = value;
                }
            }

            /// <summary>
            /// The same StreamWriter may be given to several objects. Together with a shared
            /// NewLockerFile, their lines don't interleave within a line.
            /// </summary>
            public StreamWriter swTest
            {
                get
                {
                    lock (lockerFile)
                    {
                        return _swTest;
                    }
                }
                set
                {
                    lock (lockerFile)
                    {
                        _swTest = value;
                    }
                }
            }

            /// <summary>
            /// Builds the line even when both flags are off. An unnamed thread adds nothing to the
            /// line, so one traced at 1.5 s after creation on thread "Main" with action "x" reads
            /// "00:00:01.5000000;Main-&gt;;Logged Object.:; x".
            /// </summary>
            protected void TestConsoleOut(string Action)
            {
                string i = (DateTime.Now - dtBirthDateTime).ToString() + ";" + Thread.CurrentThread.Name + "->;" + Name + ":; " + Action;
                if (TestMode_Console)
                {
                    Console.WriteLine(i);
                }
                if (TestMode_File)
                {
                    // A file logging flag with no writer assigned silently writes nothing. The
                    // check and the WriteLine run under lockerFile, so threads sharing the writer
                    // and its locker write one line at a time.
                    lock (lockerFile)
                    {
                        // Monitor locks are reentrant, so the getter's nested lock on the same
                        // lockerFile doesn't block this thread.
                        if (swTest != null)
                        {
                            swTest.WriteLine(i);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Pairs a sender and a receiver endpoint. The stored references are shared, not copied.
        /// </summary>
        public class cAddress : cLoggedObject
        {
            cObject _From;
            public cObject From
            {
                get
                {
                    return _From;
                }
            }
            cObject _To;
            public cObject To
            {
                get
                {
                    return _To;
                }
            }

            /// <summary>
            /// Sets ID 1 through the field, so IsNew stays true.
            /// </summary>
            protected override void FillNameID()
            {
                base.FillNameID();
                this._Name += ".Address";
                this._ID = 1;
            }

            /// <summary>
            /// The default endpoints are plain cObjects with ID 0 and name ".".
            /// </summary>
            public cAddress()
            {
                this._From = new cObject();
                this._To = new cObject();
            }

            public cAddress(cObject newFrom, cObject newTo)
            {
                this._From = newFrom;
                this._To = newTo;
            }

            /// <summary>
            /// The copy shares the same From and To objects as ini. Only the cAddress wrapper is
            /// new.
            /// </summary>
            public cAddress(cAddress ini)
            {
                this._From = ini._From;
                this._To = ini._To;
            }

            /// <summary>
            /// With default endpoints this gives "[From:(0).][To:(0).]".
            /// </summary>
            public override string ToString()
            {
                return "[From:" + this._From.ToString() + "][To:" + this._To.ToString() + "]";
            }
        }


        /// <summary>
        /// Holds a private byte body and an address. Every way of building a message or reading its
        /// body goes through a copy of the body array.
        /// </summary>
        public class cMessage : cLoggedObject
        //независимый объект, содержит данные с жестко определенным списком участников
        //4+ байта:
        //1+ адрес отправителя
        //2+ адрес получателя
        //3+ код команды
        //"1+ контрольная сумма"
        //(далее сырые данные)
        {
            /// <summary>
            /// Set only by InitBody and not changed afterwards. Callers get copies through
            /// ToByteArray and ToArrayList.
            /// </summary>
            byte[] Body;

            cAddress addr;
            public cObject From
            {
                get
                {
                    return addr.From;
                }
            }
            public cObject To
            {
                get
                {
                    return addr.To;
                }
            }

            /// <summary>
            /// Sets ID 2 through the field, leaving IsNew true.
            /// </summary>
            protected override void FillNameID()
            {
                base.FillNameID();
                this._Name += ".Message";
                this._ID = 2;
            }


            /// <summary>
            /// A null _Body throws NullReferenceException on its Length. An empty array gives an
            /// empty body.
            /// </summary>
            private void InitBody(byte[] _Body)
            {
                Body = new byte[_Body.Length];
                _Body.CopyTo(Body, 0);
            }

            /// <summary>
            /// Each element must be a boxed byte. An int or other boxed type throws
            /// InvalidCastException on unboxing, even when its value fits in a byte.
            /// </summary>
            private void InitBody(System.Collections.ArrayList _Body)
            {
                Body = new byte[_Body.Count];
                for (int i = 0; i < _Body.Count; i++)
                {
                    Body[i] = (byte)_Body[i];
                }
            }

            /// <summary>
            /// The message keeps new wrappers around the given endpoint objects, not copies of
            /// them.
            /// </summary>
            private void InitAddr(cObject From, cObject To)
            {
                addr = new cAddress(From, To);
            }

            private void InitAddr(cAddress ini)
            {
                addr = new cAddress(ini);
            }






            /// <summary>
            /// With no endpoints given, the address gets two default cObjects.
            /// </summary>
            public cMessage(byte[] _Body)
                : base()
            {
                addr = new cAddress();
                InitBody(_Body);
            }

            public cMessage(System.Collections.ArrayList _Body)
                : base()
            {
                addr = new cAddress();
                InitBody(_Body);
            }

            public cMessage(cObject From, cObject To, byte[] _Body)
            {
                InitAddr(From, To);
                InitBody(_Body);
            }

            public cMessage(cObject From, cObject To, System.Collections.ArrayList _Body)
            {
                InitAddr(From, To);
                InitBody(_Body);
            }

            /// <summary>
            /// The new message shares ini's endpoint objects but gets its own body. ToByteArray's
            /// clone is copied once more by InitBody.
            /// </summary>
            public cMessage(cMessage ini)
            {
                InitAddr(ini.addr);
                InitBody(ini.ToByteArray());
            }

            /// <summary>
            /// возвращает копию тела сообщения в виде массива байтов
            /// </summary>
            /// <returns></returns>
            public byte[] ToByteArray()
            {
                // Array.Clone of a byte array is a full copy, so changes to the result don't reach
                // the message.
                byte[] ByteArray = (byte[])Body.Clone();
                return ByteArray;
            }
            /// <summary>
            /// возвращает копию тела сообщения в виде списка
            /// </summary>
            /// <returns></returns>
            public System.Collections.ArrayList ToArrayList()
            {
                // Only the body goes into the list, not the address. A message rebuilt from it
                // gets default endpoints.
                System.Collections.ArrayList ArrayListCopy = new System.Collections.ArrayList();
                ArrayListCopy.AddRange(Body);
                return ArrayListCopy;
            }
            /// <summary>
            /// A body of {1, 2, 3} with default endpoints prints as "[From:(0).][To:(0).]:{1,2,3}".
            /// An empty body gives "{}".
            /// </summary>
            public override string ToString()
            {
                string r = "";
                for (int i = 0; i < Body.Length; i++)
                {
                    if (i > 0) { r += ","; }
                    r += Body[i].ToString();
                }
                return addr.ToString() + ":" + "{" + r + "}";
            }
        }



        /// <summary>
        /// Runs a background thread whose lifetime is controlled by IsThreadRun. LaunchThread waits
        /// on ThreadLaunched for the thread to report a successful start. StopThread clears the
        /// flag and gives the thread ThreadTimeout to finish before aborting it.
        /// </summary>
        public abstract class cThreadedBlock : cLoggedObject
        {
            /*
             * фоновый поток запускается через LaunchThread и работает циклом шагов,
             * пока установлен флаг IsThreadRun.
             * при остановке флаг сбрасывается и поток ожидается (Thread.Join(TimeSpan)),
             * если поток не завершился за отведенное время - Abort.
             */

            protected Thread thBackground;

            /// <summary>
            /// Shared between the caller thread and the background thread, so it is only touched
            /// through the locked IsThreadRun property.
            /// </summary>
            bool _IsThreadRun;
            TimeSpan _SleepDuration;
            TimeSpan _ThreadTimeout;
            /// <summary>
            /// An auto-reset event that InitThreadRun signals and LaunchThread waits on.
            /// </summary>
            protected AutoResetEvent ThreadLaunched;

            object lockerIsThreadRun = new object();
            protected bool IsThreadRun
            {
                get
                {
                    lock (lockerIsThreadRun)
                    {
                        return _IsThreadRun;
                    }
                }
                set
                {
                    lock (lockerIsThreadRun)
                    {
                        _IsThreadRun = value;
                    }
                }
            }

            /// <summary>
            /// Reports the run flag, not whether the thread is alive. The loop may still be
            /// finishing a step after StopThread clears the flag.
            /// </summary>
            public bool IsWorking
            {
                get
                {
                    if (IsThreadRun)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            /// <summary>
            /// For a cTransmitter the full chain gives "Logged
            /// Object..Threaded_Block.WithArraylistQueues.Transmitter".
            /// </summary>
            protected override void FillNameID()
            {
                base.FillNameID();
                this._Name += ".Threaded_Block";
            }

            object lockerTime = new object();

            /// <summary>
            /// The pause after each completed step. A step whose InitThreadStep returns false gets
            /// no pause.
            /// </summary>
            public TimeSpan SleepDuration
            {
                get
                {
                    lock(lockerTime)
                    {
                        return _SleepDuration;
                    }
                }
                set
                {
                    lock (lockerTime)
                    {
                        this._SleepDuration = value;
                    }
                }
            }

            /// <summary>
            /// Limits both LaunchThread's wait for the start signal and StopThread's Join before
            /// Abort.
            /// </summary>
            public TimeSpan ThreadTimeout
            {
                get
                {
                    lock (lockerTime)
                    {
                        return this._ThreadTimeout;
                    }
                }
                set
                {
                    lock (lockerTime)
                    {
                        this._ThreadTimeout = value;
                    }
                }
            }

            /// <summary>
            /// The trace call here prints nothing, because the cLoggedObject constructor has
            /// already turned both test modes off.
            /// </summary>
            public cThreadedBlock()
            {
                //изначальное состояние закрыт
                this.IsThreadRun = false;
                //объект синхронизации
                this.ThreadLaunched = new AutoResetEvent(false);
                //параметры
                this.SleepDuration = TimeSpan.FromMilliseconds(50);
                this.ThreadTimeout = TimeSpan.FromMilliseconds(3000);
                this.TestConsoleOut("Объект создан");
                // Resets the creation time, so trace timings count from the end of this
                // constructor instead of from the cLoggedObject constructor.
                this.dtBirthDateTime = DateTime.Now; //DateTime-объект содержащий секунды создания объекта
                // Logging to a file needs a writer assigned after construction. Until then,
                // TestMode_File writes nothing.
                swTest = null;
            }

            /// <summary>
            /// Creates a new Thread object on each call, so a block can be launched again after it
            /// stops.
            /// </summary>
            private void ThreadInit()
            {
                // A thread's name can be set only once, and this sets it only while it is still
                // null, so a name given earlier stays.
                if (Thread.CurrentThread.Name == null)
                {
                    Thread.CurrentThread.Name = "Main";
                }
                this.thBackground = new Thread(this.BackThreadRun);
                // The calling thread "Main" and a cTransmitter subclass give "Main.Logged
                // Object..Threaded_Block.WithArraylistQueues.Transmitter_Background".
                this.thBackground.Name = Thread.CurrentThread.Name + "." + this.Name + "_Background";
                // A background thread doesn't keep the process alive if the block is never
                // stopped.
                this.thBackground.IsBackground = true;
            }

            /// <summary>
            /// Returning false skips the step, its finalizer and the sleep. The loop then checks
            /// IsThreadRun and calls this again right away.
            /// </summary>
            protected virtual bool InitThreadStep()
            {
                return true;
            }
            /// <summary>
            /// Does one unit of work per loop pass, such as moving items between the queues. It
            /// runs on the background thread.
            /// </summary>
            protected abstract void BackThreadStep();
            protected virtual void FinalizeThreadStep()
            { }

            /// <summary>
            /// An override that returns true without signalling ThreadLaunched makes LaunchThread
            /// time out after ThreadTimeout and report failure.
            /// </summary>
            protected virtual bool InitThreadRun()
            {
                ThreadLaunched.Set();
                return true;
            }
            /// <summary>
            /// Runs only when the loop exits because IsThreadRun was cleared. It does not run after
            /// an abort or after InitThreadRun fails.
            /// </summary>
            protected virtual void FinalizeThreadRun()
            { }

            /// <summary>
            /// The thread's entry point, created in ThreadInit. Only ThreadAbortException is caught
            /// here, so other exceptions from the overridable steps leave the thread unhandled.
            /// </summary>
            protected void BackThreadRun()
            {
                try
                {
                    TestConsoleOut("поток(?");
                    // If this returns false, the thread ends before the loop and FinalizeThreadRun
                    // is not called.
                    if (!this.InitThreadRun())
                    {
                        return;
                    }
                    TestConsoleOut("поток(+");
                    TestConsoleOut("поток?");
                    // IsThreadRun is checked only between passes, so a step in progress finishes
                    // before a stop takes effect.
                    while (this.IsThreadRun)
                    {
                        TestConsoleOut("шаг(?");
                        if (this.InitThreadStep())
                        {
                            TestConsoleOut("шаг(+");
                            TestConsoleOut("шаг?");

                            BackThreadStep();
                            TestConsoleOut("шаг+");
                            TestConsoleOut("шаг)?");


                            this.FinalizeThreadStep();
                            TestConsoleOut("шаг)+");
                            Thread.Sleep(this.SleepDuration);
                        }
                    }
                    TestConsoleOut("поток+");
                    TestConsoleOut("поток)?");
                    this.FinalizeThreadRun();
                    TestConsoleOut("поток)+");


                }
                catch (ThreadAbortException e)
                {
                    // After this handler, the runtime raises ThreadAbortException again, so the
                    // thread still ends.
                    TestConsoleOut("Меня выключили насильно. Я умер скоропостижно: " + e.Message);

                }
            }

            /// <summary>
            /// Returns true only if InitThreadRun signals ThreadLaunched within ThreadTimeout. The
            /// flag must be set before Start, or the loop would see it false and exit at once.
            /// </summary>
            protected bool LaunchThread()
            {
                this.ThreadInit();
                this.IsThreadRun = true;
                TestConsoleOut("запускаю поток " + this.thBackground.Name);
                this.thBackground.Start();
                // WaitOne returns false on timeout. With the default timeout, the thread has 3000
                // ms to signal.
                if (this.ThreadLaunched.WaitOne(this.ThreadTimeout, false))
                {
                    TestConsoleOut("поток " + this.thBackground.Name + " запущен");
                    return true;
                }
                TestConsoleOut("поток " + this.thBackground.Name + " не запустился.. Жду завершения");
                // Clearing the flag lets a thread that is still starting or looping exit its loop.
                this.IsThreadRun = false;
                // This Join has no timeout, so a step that never returns blocks LaunchThread.
                this.thBackground.Join();
                TestConsoleOut("поток " + this.thBackground.Name + " закрылся");
                return false;
            }
            /// <summary>
            /// Must follow a LaunchThread call, because thBackground is created there and would
            /// otherwise be null.
            /// </summary>
            protected void StopThread()
            {
                TestConsoleOut("IsOpen = False");
                this.IsThreadRun = false;
                TestConsoleOut("состояние дочернего потока: " + this.thBackground.ThreadState.ToString());
                TestConsoleOut("жду окончания");
                // Join returns false if the thread is still running after ThreadTimeout, such as a
                // step stuck longer than that.
                if (!this.thBackground.Join(this.ThreadTimeout))
                {
                    TestConsoleOut("Поток висит. Я его убю.");
                    // Abort raises ThreadAbortException inside the background thread, which
                    // BackThreadRun catches and logs.
                    this.thBackground.Abort();
                }
                TestConsoleOut("стоп потока");
            }
        }

        /// <summary>
        /// Holds a write queue and a read queue of ArrayLists. Subclasses put data in through Write
        /// and take it out through Read, and the concrete step moves it between the queues and the
        /// device.
        /// </summary>
        public abstract class cThBlockALQueue : cThreadedBlock
        {
            /*
             * у меня внутри 2 очереди понятные сами способом использования 
             * - я в них ложу объекты и не в курсе, что конкретно происходит с ними.
             * кто-то извне их должен разобрать.
             */
            //потокобезопасные члены __обязательно__ должны использовать замок или мьютекс, критический раздел или перегородку

            Queue<System.Collections.ArrayList> _qToWrite;
            object lockerWQ = new object();
            protected Queue<System.Collections.ArrayList> qToWrite
            {
                get
                {
                    lock (lockerWQ)
                    {
                        // The lock covers only reading the reference. The Queue is not itself
                        // thread-safe, so Read, Write and the background step lock the Queue
                        // object around its Enqueue, Dequeue and Count calls.
                        return _qToWrite;
                    }
                }
                set
                {
                    lock (lockerWQ)
                    {
                        _qToWrite = value;
                    }
                }
            }

            Queue<System.Collections.ArrayList> _qToRead;
            object lockerRQ = new object();
            /// <summary>
            /// Read locks the returned Queue object itself, so a background step that fills this
            /// queue must lock the same object.
            /// </summary>
            protected Queue<System.Collections.ArrayList> qToRead
            {
                get
                {
                    lock (lockerRQ)
                    {
                        return _qToRead;
                    }
                }
                set
                {
                    lock (lockerRQ)
                    {
                        _qToRead = value;
                    }
                }
            }

            protected override void FillNameID()
            {
                base.FillNameID();
                this._Name += ".WithArraylistQueues";
            }

            /// <summary>
            /// Both queues start empty.
            /// </summary>
            public cThBlockALQueue()
            {
                this.qToWrite = new Queue<System.Collections.ArrayList>();
                this.qToRead = new Queue<System.Collections.ArrayList>();
            }
        }

        /// <summary>
        /// Moves raw ArrayLists through the queues. Both Write and Read hand over shallow clones,
        /// so list objects are not shared with the caller.
        /// </summary>
        public abstract class cTransmitter : cThBlockALQueue
        {
            protected override void FillNameID()
            {
                base.FillNameID();
                this._Name += ".Transmitter";
            }

            public virtual void Write(System.Collections.ArrayList Input)
            //заносить в очередь на передачу
            {
                // Cloning before enqueueing means later changes to Input's list don't reach the
                // queued copy. The elements themselves are shared.
                lock (this.qToWrite) this.qToWrite.Enqueue((System.Collections.ArrayList)Input.Clone());
                this.TestConsoleOut("в очередь передачи трансмиттера");
            }
            public virtual System.Collections.ArrayList Read()
            //вытаскивать из очереди на получение
            {
                // The Count check and Dequeue run under the queue's lock, which the background
                // step takes too, so no other thread changes the queue in between. An empty
                // queue returns null rather than throwing.
                lock (this.qToRead)
                {
                    if (this.qToRead.Count > 0)
                    {
                        this.TestConsoleOut("из очереди получения трансмиттера");
                        return (System.Collections.ArrayList)this.qToRead.Dequeue().Clone();
                    }
                    else return null;
                }
            }
        }

        /// <summary>
        /// Takes cMessages in and gives them back out, but stores only their bodies in the queues
        /// as ArrayLists.
        /// </summary>
        public abstract class cMessageParser : cThBlockALQueue
        {
            protected override void FillNameID()
            {
                base.FillNameID();
                this._Name += ".MessageParser";
            }

            public virtual void Write(cMessage Input)
            //заносить в очередь на передачу
            {
                // Only the body is queued, so the From and To endpoints are dropped at this point.
                lock (this.qToWrite) this.qToWrite.Enqueue(Input.ToArrayList());
                this.TestConsoleOut("в очередь передачи cMessageParser");
            }
            /// <summary>
            /// Returns null when the read queue is empty.
            /// </summary>
            public virtual cMessage Read()
            //вытаскивать из очереди на получение
            {
                lock (this.qToRead)
                {
                    if (this.qToRead.Count > 0)
                    {
                        this.TestConsoleOut("из очереди получения cMessageParser");
                        // The message gets default endpoints, and every queued element must be a
                        // boxed byte or the constructor throws InvalidCastException.
                        return new cMessage(this.qToRead.Dequeue()); 
                    }
                    else return null;
                }
            }
        }
        //для того, чтобы окончательно отделить передаваемые сообщения от прочих данных транспорта, созданы этот класс и его производные



        public abstract class cThBlockMesQueue : cThreadedBlock
        {
            /// <summary>
            /// Stores cMessage references directly. Unlike the ArrayList queues, nothing is copied
            /// on the way in or out.
            /// </summary>
            Queue<cMessage> _qToWrite;
            object lockerWQ = new object();
            protected Queue<cMessage> qToWrite
            {
                get
                {
                    lock (lockerWQ)
                    {
                        return _qToWrite;
                    }
                }
                set
                {
                    lock (lockerWQ)
                    {
                        _qToWrite = value;
                    }
                }
            }

            Queue<cMessage> _qToRead;
            object lockerRQ = new object();
            protected Queue<cMessage> qToRead
            {
                get
                {
                    lock (lockerRQ)
                    {
                        return _qToRead;
                    }
                }
                set
                {
                    lock (lockerRQ)
                    {
                        _qToRead = value;
                    }
                }
            }

            protected override void FillNameID()
            {
                base.FillNameID();
                this._Name += ".WithMessageQueue";
            }

            /// <summary>
            /// Both queues start empty, with their own lockers for replacing the queue reference.
            /// </summary>
            public cThBlockMesQueue()
            {
                this.qToWrite = new Queue<cMessage>();
                this.qToRead = new Queue<cMessage>();
            }
        }

        /// <summary>
        /// Passes whole cMessage objects, endpoints included, between the caller and the background
        /// step.
        /// </summary>
        public abstract class cMessageTransmitter : cThBlockMesQueue
        {
            protected override void FillNameID()
            {
                base.FillNameID();
                this._Name += ".MessageTransmitter";
            }

            public virtual void Write(cMessage Input)
            //заносить в очередь на передачу
            {
                // The same message object is queued, so changes the caller makes to it afterwards
                // are seen by whoever dequeues it.
                lock (this.qToWrite) this.qToWrite.Enqueue(Input);
                this.TestConsoleOut("в очередь передачи cMessageTransmitter");
            }
            /// <summary>
            /// Returns null on an empty queue, with the check and Dequeue done under the queue's
            /// own lock.
            /// </summary>
            public virtual cMessage Read()
            //вытаскивать из очереди на получение
            {
                lock (this.qToRead)
                {
                    if (this.qToRead.Count > 0)
                    {
                        this.TestConsoleOut("из очереди получения cMessageTransmitter");
                        // The caller gets the queued object itself, not a copy.
                        return this.qToRead.Dequeue();
                    }
                    else return null;
                }
            }
        }

    }//общие

}//корневое
