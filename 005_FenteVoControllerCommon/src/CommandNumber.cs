/*
 * Defines a serializable controller command: a CommandNumber code paired with an unsigned
 * argument, plus an optional Id and Name. CommandNumber wraps an int with value equality and
 * implicit conversions both ways, so plain integers and the named static instances can be used
 * interchangeably. Command equality and hashing rely on CommandNumber's value equality through
 * object.Equals and its overloaded ==. CommandNumber.ToString uses reflection over its own public
 * static fields to add a field name to the number when one matches.
 */
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace FenteVo.Controller.Common
{
    /// <summary>
    /// When DataContractSerializer deserializes an instance, it skips the constructor and restores
    /// Argument and Number through their private setters. Id and Name are metadata only and take no
    /// part in Equals or GetHashCode.
    /// </summary>
    [DataContract]
    public class Command
    {
        public Command(CommandNumber number, uint argument)
        {
            Number = number;
            Argument = argument;
        }

        [DataMember]
        public uint Argument { get; private set; }

        [DataMember]
        public CommandNumber Number { get; private set; }

        [DataMember]
        public int? Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        public override string ToString()
        {
            // Whether Id is set alone picks the long format; a null Name then prints as an empty
            // string.
            if (Id != null)
            {
                return string.Format("Command = {0}, Argument = {1}, Id = {2}, Name = {3}", Number, Argument, Id, Name);
            }
            return string.Format("Command = {0}, Argument = {1}", Number, Argument);
        }

        public override bool Equals(object obj)
        {
            // A non-Command or null obj becomes null through the as cast, which the private
            // overload rejects.
            return this.Equals(obj as Command);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Example: Argument 2 and Number 3 give 2*397 = 794, and 794 ^ 3 = 793. Arguments
                // above int.MaxValue wrap to negative values inside unchecked, which is harmless
                // for hashing.
                return ((int)Argument * 397) ^ (Number != null ? Number.GetHashCode() : 0);
            }
        }

        private bool Equals(Command other)
        {
            // object.Equals treats two null Numbers as equal and otherwise calls
            // CommandNumber.Equals, which compares the integer values.
            return other != null && Argument == other.Argument && object.Equals(Number, other.Number);
        }
    }

    /// <summary>
    /// Two instances with the same Number are equal and hash alike, so fresh instances made by the
    /// implicit conversion match the static fields below.
    /// </summary>
    [DataContract]
    public class CommandNumber
    {
        [DataMember]
        public int Number { get; set; }

        public CommandNumber(int number)
        {
            Number = number;
        }

        /// <summary>
        /// A null CommandNumber has no Number to read, so this conversion throws
        /// NullReferenceException.
        /// </summary>
        public static implicit operator int(CommandNumber commandNumber)
        {
            return commandNumber.Number;
        }

        /// <summary>
        /// Every conversion allocates a new instance; code must compare with == or Equals, never by
        /// reference.
        /// </summary>
        public static implicit operator CommandNumber(int number)
        {
            return new CommandNumber(number);
        }

        public override bool Equals(object obj)
        {
            CommandNumber otherCommandNumber = obj as CommandNumber;
            if (otherCommandNumber != null)
            {
                return Number.Equals(otherCommandNumber.Number);
            }
            else
            {
                return false;
            }
        }

        public override int GetHashCode()
        {
            return Number.GetHashCode();
        }

        public static bool operator ==(CommandNumber a, CommandNumber b)
        {
            // object.Equals returns true for two nulls and false for exactly one null, and
            // otherwise calls the virtual Equals. It never calls this operator, so there is no
            // recursion.
            return object.Equals(a, b);
        }

        public static bool operator !=(CommandNumber a, CommandNumber b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Null is an ordinary instance with value 0, so CommandNumber.Null == null is false.
        /// </summary>
        public static readonly CommandNumber Null = new CommandNumber(0);

        public static readonly CommandNumber Engine = new CommandNumber(1);
        public static readonly CommandNumber Breaker = new CommandNumber(2);
        public static readonly CommandNumber Mode = new CommandNumber(3);
        public static readonly CommandNumber Test = new CommandNumber(4);
        public static readonly CommandNumber RunApplication = new CommandNumber(5);
        public static readonly CommandNumber GroupActivation = new CommandNumber(6);
        public static readonly CommandNumber CalibrationClear = new CommandNumber(7);

        // Obsolete commands - kept only for purposes of ADC backward compatibility
        public static readonly CommandNumber SetKWHours = new CommandNumber(8);
        public static readonly CommandNumber SetKWHours1 = new CommandNumber(9);
        public static readonly CommandNumber SetKWHours2 = new CommandNumber(10);
        public static readonly CommandNumber SetKWHours3 = new CommandNumber(11);
        public static readonly CommandNumber SetKvarHours = new CommandNumber(12);
        public static readonly CommandNumber SetNumStarts = new CommandNumber(13);
        public static readonly CommandNumber SetRunHours = new CommandNumber(14);
        public static readonly CommandNumber SetFuelCounter = new CommandNumber(15);
        public static readonly CommandNumber SetReqLoad = new CommandNumber(16);

        public static readonly CommandNumber RcsReset = new CommandNumber(17);
        public static readonly CommandNumber BiMonitor = new CommandNumber(18); // Obsolete command - kept only for purposes of ADC backward compatibility

        public static readonly CommandNumber SetIntegralBin0 = new CommandNumber(19);
        public static readonly CommandNumber SetIntegralBin1 = new CommandNumber(20);
        public static readonly CommandNumber SetIntegralBin2 = new CommandNumber(21);
        public static readonly CommandNumber SetIntegralBin3 = new CommandNumber(22);

        public static readonly CommandNumber SetOilCounter = new CommandNumber(23); // Obsolete command - kept only for purposes of ADC backward compatibility
        /// <summary>
        /// Numbers are not contiguous: 24 and 25, among others, have no field, so ToString prints
        /// them without a name.
        /// </summary>
        public static readonly CommandNumber RemoteControl = new CommandNumber(26);
        public static readonly CommandNumber LogCommObjChange = new CommandNumber(27);
        public static readonly CommandNumber ClearHistory = new CommandNumber(28);

        // Mains controller commands
        public static readonly CommandNumber MainsKwhE = new CommandNumber(39);
        public static readonly CommandNumber MainsKvarhE = new CommandNumber(40);

        public static readonly CommandNumber SetEmergencyStopCounter = new CommandNumber(42);
        public static readonly CommandNumber SetShutDownCounter = new CommandNumber(43);

        public static readonly CommandNumber SetRunHours2 = new CommandNumber(44);
        public static readonly CommandNumber SetRunHours3 = new CommandNumber(45);
        public static readonly CommandNumber SetRunHours4 = new CommandNumber(46);

        public static readonly CommandNumber SetFuelManRefTot = new CommandNumber(49);
        public static readonly CommandNumber FuelAutRefTot = new CommandNumber(50);

        public static readonly CommandNumber MainsProtTest = new CommandNumber(51);
        public static readonly CommandNumber FuelConTot = new CommandNumber(52);

        public static readonly CommandNumber Stop = new CommandNumber(65);
        public static readonly CommandNumber SetRunHours5 = new CommandNumber(67);
        public static readonly CommandNumber SetRunHours6 = new CommandNumber(68);

        public static readonly CommandNumber SetServiceTime = new CommandNumber(69);

        public static readonly CommandNumber SetTotalIn = new CommandNumber(75);
        public static readonly CommandNumber SetTotalOut = new CommandNumber(76);
        public static readonly CommandNumber SetNumOfCycles = new CommandNumber(77);

        public override string ToString()
        {
            // Every call scans all public static fields, compares each one by value with this
            // instance and keeps the first match.
            var commandField = typeof(CommandNumber)
                .GetFields(BindingFlags.Static | BindingFlags.Public)
                .FirstOrDefault(f => f.FieldType == typeof(CommandNumber) && ((CommandNumber)f.GetValue(null) == this));
            // Example: new CommandNumber(3) prints "3(Mode)", 0 prints "0(Null)", and 24 prints
            // "24".
            return commandField == null ? Number.ToString() : $"{Number}({commandField.Name})";
        }
    }
}
