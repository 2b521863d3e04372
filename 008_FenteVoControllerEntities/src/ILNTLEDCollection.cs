/*
 * Defines ten LEDs for IL, ILNT and IE2 controllers outside applications 7, 8, 10 and 11, and
 * reads one state byte per LED. ReadStates looks each LED up by meaning and color, so the byte
 * order is fixed by the order of the ReadStates lines, not by LEDList. Here both orders match, and
 * they also match the order of LEDs.LegacyStatesCommunicationObjects.
 */
using System.IO;

namespace FenteVo.Controller.Entities
{
    public class ILNTLEDCollection : CustomILNTLEDCollection
    {
        public override void ReadDefinition()
        {
            // Each meaning and color pair must stay unique, since GetLED returns only the first
            // match and ReadStates would otherwise give two bytes to one LED and none to the
            // other.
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
            LEDList.Add(new LED
            {
                Meaning = LEDMeaning.GCB,
                Color = LEDColor.Red
            });
            LEDList.Add(new LED
            {
                Meaning = LEDMeaning.GCB,
                Color = LEDColor.Green
            });
            LEDList.Add(new LED
            {
                Meaning = LEDMeaning.MCB,
                Color = LEDColor.Red
            });
            LEDList.Add(new LED
            {
                Meaning = LEDMeaning.MCB,
                Color = LEDColor.Green
            });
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
                Meaning = LEDMeaning.Bus,
                Color = LEDColor.Green
            });
            LEDList.Add(new LED
            {
                Meaning = LEDMeaning.MCBFDB,
                Color = LEDColor.Green
            });
        }

        public override void ReadStates(MemoryStream memoryStream)
        {
            // GetLED returns null for a pair missing from LEDList, so ReadDefinition must run
            // before this; with the stream bytes 1, 0, the red Gen LED is on and the green one is
            // off.
            GetLED(LEDMeaning.Gen, LEDColor.Red).State = ReadState(memoryStream);
            GetLED(LEDMeaning.Gen, LEDColor.Green).State = ReadState(memoryStream);
            GetLED(LEDMeaning.GCB, LEDColor.Red).State = ReadState(memoryStream);
            GetLED(LEDMeaning.GCB, LEDColor.Green).State = ReadState(memoryStream);
            GetLED(LEDMeaning.MCB, LEDColor.Red).State = ReadState(memoryStream);
            GetLED(LEDMeaning.MCB, LEDColor.Green).State = ReadState(memoryStream);
            GetLED(LEDMeaning.Mains, LEDColor.Red).State = ReadState(memoryStream);
            GetLED(LEDMeaning.Mains, LEDColor.Green).State = ReadState(memoryStream);
            GetLED(LEDMeaning.Bus, LEDColor.Green).State = ReadState(memoryStream);
            GetLED(LEDMeaning.MCBFDB, LEDColor.Green).State = ReadState(memoryStream);
        }
    }
}
