using System;
using System.Threading;

namespace FenteVo.Cooperation {
    /// <summary>
    /// Represents an running instance of program.
    /// </summary>
    public class ProgramInstance {

        private const byte FirstInstanceNumber = 1;
        private const byte LastInstanceNumber = 250;

        /// <summary>
        /// Constructs a new instance of program.
        /// </summary>
        /// <param name="productName">A short name of an application.</param>
        public ProgramInstance(string productName) {
            InstanceNumber = FirstInstanceNumber;

            // Numbers 1 to 249 are tried in order, so the lowest free number is taken. If all are
            // taken, the loop ends with InstanceNumber 250.
            for (; InstanceNumber < LastInstanceNumber; InstanceNumber++) {
                bool createdNew;
                string mutexName = String.Format(MutexNameFormat, productName, InstanceNumber.ToString());
                // The mutex is owned only when createdNew is true. For product "Edit" and number 3
                // the name is "Mutex.FenteVo.Edit.3".
                ProgramMutex = new Mutex(true, mutexName, out createdNew);

                // Program lze spustit
                if (createdNew) {
                    // The mutex stays open to hold this number for as long as the program runs.
                    break;
                }

                // Close the handle to the taken number, so the number is free again once its owner ends.
                ProgramMutex.Dispose();
            }
            
        }

        /// <summary>
        /// Gets a number of this instance.
        /// </summary>
        public byte InstanceNumber { get; private set; }

        /// <summary>
        /// Gets a mutex for stored program instance.
        /// </summary>
        public Mutex ProgramMutex { get; private set; }

        /// <summary>
        /// Defines a mutex name format.
        /// </summary>
        private const string MutexNameFormat = "Mutex.FenteVo.{0}.{1}";
    }
}
