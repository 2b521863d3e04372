/*
 * Base for controller-specific LED sets: ReadDefinition fills LEDList, then ReadStates decodes a
 * stream into those same LED objects.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace FenteVo.Controller.Entities
{
    public abstract class LEDCollection
    {
        public List<LED> LEDList { get; } = new List<LED>();

        /// <summary>
        /// Returns the first LED matching both values, or null if none does.
        /// </summary>
        public LED GetLED(LEDMeaning meaning, LEDColor color)
        {
            return LEDList.FirstOrDefault(led => led.Meaning == meaning && led.Color == color);
        }

        public abstract void ReadDefinition();
        public abstract void ReadStates(MemoryStream stream);
    }

}
