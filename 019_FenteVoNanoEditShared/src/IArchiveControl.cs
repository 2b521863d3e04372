/*
 * Extends the external-texts control contract with a readable, writable InteliNanoArchive.
 */
using FenteVo.ExternalUserTexts;
using FenteVo.NanoEdit.Configuration;

namespace FenteVo.NanoEdit.Shared
{
  interface IArchiveControl : IExternalTextsControl
  {
    InteliNanoArchive Archive { get; set; }
  }
}
