/*
 * Typed collection of J1939ValueContrSpec built on J1939ContrSpecs.
 */
namespace FenteVo.Library.EngineControlUnit
{
  public class J1939ValueContrSpecs : J1939ContrSpecs<J1939ValueContrSpec>
  {
  }
}
