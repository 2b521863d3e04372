/*
 * Defines the ten LEDs used for IL, ILNT and IE2 controllers whose application number is 7, 8, 10
 * or 11, and reads one state byte per LED through the CustomILNTLEDCollection byte codes. The
 * stream layout is set by the order of the ReadStates lines, which here repeats the definition
 * order. The first byte therefore drives the yellow Warning LED and the tenth the green MCBFDB
 * LED.
 */
using System.IO;

namespace FenteVo.Controller.Entities
{
    public class ILNTUSLEDCollection : CustomILNTLEDCollection
    {
        public override void ReadDefinition()
        {
            // Unlike the other ILNT set, this list includes Warning, ReadyAuto, Load, Alarm, Run
            // and ReadyManual LEDs, and each meaning and color pair appears once, so every GetLED
            // lookup in ReadStates finds exactly one LED.
            LEDList.Add(new LED
            {
                Meaning = LEDMeaning.Warning,
                Color = LEDColor.Yellow
            });
            LEDList.Add(new LED
            {
                Meaning = LEDMeaning.ReadyAuto,
                Color = LEDColor.Green
            });
            LEDList.Add(new LED
            {
                Meaning = LEDMeaning.GCB,
                Color = LEDColor.Red
            });
            LEDList.Add(new LED
            {
                Meaning = LEDMeaning.Load,
                Color = LEDColor.Green
            });
            LEDList.Add(new LED
            {
                Meaning = LEDMeaning.MCB,
                Color = LEDColor.Red
            });
            LEDList.Add(new LED
            {
                Meaning = LEDMeaning.Alarm,
                Color = LEDColor.Red
            });
            LEDList.Add(new LED
            {
                Meaning = LEDMeaning.Run,
                Color = LEDColor.Green
            });
            LEDList.Add(new LED
            {
                Meaning = LEDMeaning.ReadyManual,
                Color = LEDColor.Red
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
            // A shorter stream still sets all ten LEDs: bytes past its end read as 255, so the
            // remaining LEDs are marked as not existing.
            GetLED(LEDMeaning.Warning, LEDColor.Yellow).State = ReadState(memoryStream);
            GetLED(LEDMeaning.ReadyAuto, LEDColor.Green).State = ReadState(memoryStream);
            GetLED(LEDMeaning.GCB, LEDColor.Red).State = ReadState(memoryStream);
            GetLED(LEDMeaning.Load, LEDColor.Green).State = ReadState(memoryStream);
            GetLED(LEDMeaning.MCB, LEDColor.Red).State = ReadState(memoryStream);
            GetLED(LEDMeaning.Alarm, LEDColor.Red).State = ReadState(memoryStream);
            GetLED(LEDMeaning.Run, LEDColor.Green).State = ReadState(memoryStream);
            GetLED(LEDMeaning.ReadyManual, LEDColor.Red).State = ReadState(memoryStream);
            GetLED(LEDMeaning.Bus, LEDColor.Green).State = ReadState(memoryStream);
            GetLED(LEDMeaning.MCBFDB, LEDColor.Green).State = ReadState(memoryStream);
        }
    }
}
