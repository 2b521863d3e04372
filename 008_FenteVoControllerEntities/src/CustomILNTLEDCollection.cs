/*
 * Maps one byte per LED to a blink pattern: 0 off, 1 on, 2 fast, 4 slow, and 255 marks an LED that
 * does not exist; any other value throws ArgumentException.
 */
using System;
using System.IO;

namespace FenteVo.Controller.Entities
{
    public abstract class CustomILNTLEDCollection : LEDCollection
    {
        protected LEDState GetState(Byte data)
        {
            LEDState ledState = new LEDState();

            switch (data)
            {
                case 0:
                    ledState.SetOff();
                    break;
                case 1:
                    ledState.SetOn();
                    break;
                case 2:
                    ledState.SetFast();
                    break;
                case 4:
                    ledState.SetSlow();
                    break;
                case 255:
                    ledState.Exists = false;
                    break;
                default:
                    throw new ArgumentException();
            }

            return ledState;
        }

        protected LEDState ReadState(MemoryStream memoryStream)
        {
            if (memoryStream.CanRead)
            {
                // At the end of the stream ReadByte returns -1, which the unchecked cast turns
                // into 255, so LEDs past the data are marked as not existing.
                return GetState((Byte) memoryStream.ReadByte());
            }

            return new LEDState
            {
                Exists = false
            };
        }
    }
}
