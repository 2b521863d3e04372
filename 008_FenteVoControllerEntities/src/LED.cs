/*
 * One indicator: Meaning and Color come from a collection's definition, while State and Direction
 * come from decoded states.
 */
namespace FenteVo.Controller.Entities
{
    public class LED
    {
        public LEDMeaning Meaning { get; set; }
        public LEDState State { get; set; }

        public LEDColor Color { get; set; }
        public LEDDirection Direction { get; set; }
    }
}
