/*
 * Six single-property interfaces, one per Fd attribute, so a DTO implements only the ones it
 * carries. Their property names match the keys in InterfacesInfo.
 */
using System;

namespace FenteVo.PersistentStorageModules.Dto
{
    public interface IDtoFdLanguage
    {
        int FdLanguageLcid { get; set; }
    }

    public interface IDtoFdDataVersion
    {
        Version DtoFdDataVersion { get; set; }
    }

    public interface IDtoFdFileName
    {
        string FdFileName { get; set; }
    }

    public interface IDtoFdDateModified
    {
        DateTime FdDateModified { get; set; }
    }

    public interface IDtoFdDateCreated
    {
        DateTime FdDateCreated { get; set; }
    }

    public interface IDtoFdFileSystemPath
    {
         string FdFileSystemPath { get; set; }
    }
}
