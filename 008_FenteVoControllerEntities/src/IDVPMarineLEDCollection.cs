/*
 * Defines six LEDs for InteliDrive controllers whose application branch is Marine, using the same
 * position-based bit layout as the other ID collections: the LED at index i takes bits 5i to 5i+4,
 * so the first LED here reads bits 0 to 4 and the last reads bits 25 to 29.
 */
namespace FenteVo.Controller.Entities
{
    public class IDVPMarineLEDCollection : CustomIDLEDCollection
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
                Meaning = LEDMeaning.None,
                Color = LEDColor.Green
            });
            LEDList.Add(new LED
            {
                Meaning = LEDMeaning.None,
                Color = LEDColor.Red
            });
        }
    }
}
