/*
 * Defines four LEDs for InteliDriveMobile controllers; the ID state decoder assigns them bits 0 to
 * 19 of the state word in this order, and the colors given here are replaced by the decoded
 * colors.
 */
namespace FenteVo.Controller.Entities
{
    public class IDMobileLEDCollection : CustomIDLEDCollection
    {
        public override void ReadDefinition()
        {
            LEDList.Add(new LED
            {
                Meaning = LEDMeaning.Power,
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
            LEDList.Add(new LED
            {
                Meaning = LEDMeaning.State,
                Color = LEDColor.Green
            });
        }
    }
}
