/*
 * Builds one Controller for each controller child element and finds controllers by hardware id.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace FenteVo.NanoEdit.Shared
{
    public class Controllers : List<Controller>
    {
        public void LoadFromXml(XElement element)
        {
            // Existing controllers are kept, so loading twice adds duplicates.
            var elements = element.Elements("controller");

            foreach (var el in elements)
            {
                var controller = new Controller();
                controller.LoadFromXml(el);
                Add(controller);
            }
        }

        public List<Controller> GetControllers(short hardwareId)
        {
            // Returns every controller with this hwid, or an empty list when none has it.
            return FindAll(c => c.Hwid == hardwareId);
        }
    }
}
