/*
 * Defines six LEDs for ID controllers outside the marine branch; because CustomIDLEDCollection
 * reads states by list position, the LED at index i takes bits 5i to 5i+4, so reordering these
 * calls changes which bits each LED shows, and six is the most that base class accepts.
 */
namespace FenteVo.Controller.Entities
{
    public class IDLEDCollection : CustomIDLEDCollection
    {
        public override void ReadDefinition()
        {
            LEDList.Add(new LED
            {
                Meaning = LEDMeaning.None,
                Color = LEDColor.Red
            });
            LEDList.Add(new LED
            {
                Meaning = LEDMeaning.None,
                Color = LEDColor.Green
            });
            LEDList.Add(new LED
            {
                Meaning = LEDMeaning.Load,
                Color = LEDColor.Green
            });
            LEDList.Add(new LED
            {
                Meaning = LEDMeaning.None,
                Color = LEDColor.Green
            });
            LEDList.Add(new LED
            {
                Meaning = LEDMeaning.Run,
                Color = LEDColor.Green
            });
            LEDList.Add(new LED
            {
                Meaning = LEDMeaning.Alarm,
                Color = LEDColor.Red
            });
        }
    }
}
