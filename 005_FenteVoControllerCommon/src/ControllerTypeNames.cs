/*
 * Holds one controller type's name variants. Unset variants fall back: OfficialName and FullName
 * to Name, and OfficialFullName to FullName. With only Name set, all four return it.
 */
using FenteVo.GlobalShared;

namespace FenteVo.Controller.Common
{
    public class ControllerTypeNames
    {
        private string _officialName;
        private string _officialFullName;
        private string _fullName;

        public ControllerTypeNames(ControllerType type, string name)
        {
            Type = type;
            Name = name;
        }

        public ControllerType Type { get; }
        public string Name { get; }
        public string OfficialName { get => _officialName ?? Name; set => _officialName = value; }
        public string FullName { get => _fullName ?? Name; set => _fullName = value; }
        /// <summary>
        /// Setting a variant to null restores its fallback.
        /// </summary>
        public string OfficialFullName { get => _officialFullName ?? FullName; set => _officialFullName = value; }
    }
}
