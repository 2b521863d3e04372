/*
 * Declares a disposable store of passwords, each kept under a Guid id together with a user name
 * and role ids; most operations report success as bool.
 */
using System;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.Server.PasswordManager
{
    public interface IPasswordManager : IDisposable
    {
        PmConstants.PmOperationStatus LastOperationStatus { get; }
        bool Update(Guid pswId, string userName, Guid[] roles);
        /// <summary>
        /// The id is passed by ref so the caller gets back the id used; FactoryPsw writes that
        /// returned id into its item.
        /// </summary>
        bool Add(ref Guid pswId, string userName, Guid[] roles, Password password);
        bool Del(Guid pswId);
        bool ChangePsw(Guid pswId, Password password);
        Guid[] Select(Guid pswId, string userName = null, Guid[] roles = null);
        Guid[] Select(string userName = null, Guid[] roles = null);
        Password GetPassword(Guid pswId);
        bool GetGeneralInfo(Guid pswId, out string userName, out Guid[] roles);
        bool IsPasswordManagerPrepared();
    }
}
