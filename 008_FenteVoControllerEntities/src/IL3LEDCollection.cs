/*
 * Decodes LED states from a versioned stream: a leading version byte, then one byte per LED in the
 * order of LEDList, each holding a pattern type and a direction. When the version byte is not
 * SupportedVersion, the method returns after reading only that byte. Every LED's State and
 * Direction then stay as they were, which after ReadDefinition means unset.
 */
using System;
using System.IO;

using FenteVo.Cooperation;

namespace FenteVo.Controller.Entities
{
    public class IL3LEDCollection : LEDCollection
    {
        private const Byte SupportedVersion = 2;

        public override void ReadDefinition()
        {
            LEDList.Add(new LED
            {
                Meaning = LEDMeaning.Mains,
                Color = LEDColor.Red
            });
            LEDList.Add(new LED
            {
                Meaning = LEDMeaning.Mains,
                Color = LEDColor.Green
            });
            LEDList.Add(new LED
            {
                Meaning = LEDMeaning.MCB,
                Color = LEDColor.Green
            });

            LEDList.Add(new LED
            {
                Meaning = LEDMeaning.Load,
                Color = LEDColor.Green
            });
            LEDList.Add(new LED
            {
                Meaning = LEDMeaning.GCB,
                Color = LEDColor.Green
            });

            LEDList.Add(new LED
            {
                Meaning = LEDMeaning.Gen,
                Color = LEDColor.Red
            });
            LEDList.Add(new LED
            {
                Meaning = LEDMeaning.Gen,
                Color = LEDColor.Green
            });
        }

        public override void ReadStates(MemoryStream memoryStream)
        {
            BinaryReader reader = new BinaryReader(memoryStream);

            byte version = reader.ReadByte();
            if (version != SupportedVersion)
            {
                return;
            }

            foreach (LED led in LEDList)
            {
                byte stateByte = reader.ReadByte();
                byte type = BitsOperator.GetByte(stateByte, 0, 4);
                byte direction = BitsOperator.GetByte(stateByte, 4, 4);
                
                // Types 2 and 3 both blink 500 on and 500 off, but type 2 is shifted by half the
                // period, so the two blink in turn; any type above 3 leaves the LED's State
                // unchanged.
                switch (type)
                {
                    case 0:
                        led.State = new LEDState() { IntervalOff = 1000, IntervalOn = 0 };
                        break;
                    case 1:
                        led.State = new LEDState() { IntervalOff = 0, IntervalOn = 1000 };
                        break;
                    case 2:
                        led.State = new LEDState() { IntervalOff = 500, IntervalOn = 500, Offset = 500 };
                        break;
                    case 3:
                        led.State = new LEDState() { IntervalOff = 500, IntervalOn = 500 };
                        break;
                }

                // A direction value not defined in LEDDirection falls back to 0 instead of being
                // stored as an unknown enum value.
                led.Direction = (LEDDirection)(Enum.IsDefined(typeof(LEDDirection), direction) ? direction : 0);
            }
        }
    }
}
