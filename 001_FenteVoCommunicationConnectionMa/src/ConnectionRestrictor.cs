/*
 * Decides whether a client application may use a controller. It combines a database whitelist
 * keyed on application name and controller type, the LegitimateConnectionsOnly app setting, and
 * one more check. Ordinary connections use the branded product's FenteVo flag, and HID connections
 * use a database restriction list.
 */
using System;
using System.Configuration;
using FenteVo.Communication.ConnectionManager.Database;
using FenteVo.Controller.Entities;
using FenteVo.GlobalShared;

namespace FenteVo.Communication.ConnectionManager
{
    internal static class ConnectionRestrictor
    {
        /// <summary>
        /// The database whitelist wins; otherwise access depends on the setting being off and the
        /// product being a FenteVo product.
        /// </summary>
        private static bool CanAccess(ControllerType controllerType, Client client, BrandedProduct brandedProduct)
        {
            // Example: with a client that is not whitelisted and a missing setting, a FenteVo
            // product gives true; with the setting "true", the result is false whatever the
            // product.
            return DatabaseFacade.IsLegitimateConnection(client.ApplicationName, controllerType) || 
                (!LegitimateConnectionsOnly && brandedProduct.FenteVoProduct);
        }

        public static bool CanAccessHid(ControllerType controllerType, Client client)
        {
            // The whitelist is checked first, so a whitelisted application reaches even restricted
            // controller types. Other restricted types are refused, and the rest depend only on
            // the setting.
            if (DatabaseFacade.IsLegitimateConnection(client.ApplicationName, controllerType))
            {
                return true;
            }
            if (DatabaseFacade.IsRestricted(controllerType))
            {
                return false;
            }

            return !LegitimateConnectionsOnly;
        }

        public static bool CanAccess(ControllerConnection connection, Client client)
        {
            return CanAccess(connection.ControllerDescription.ControllerType, client, connection.Buffer.BrandedProduct);
        }

        private static bool LegitimateConnectionsOnly
        {
            get
            {
                // Read on every call, and a missing key means false. Boolean.Parse accepts true or
                // false in any letter case, and any other text or other failure surfaces as a
                // ConfigurationErrorsException.
                try
                {
                    var legitimateConnectionsOnlyAppSetting = ConfigurationManager.AppSettings["LegitimateConnectionsOnly"];
                    return legitimateConnectionsOnlyAppSetting != null && 
                        Boolean.Parse(legitimateConnectionsOnlyAppSetting);
                }
                catch (Exception)
                {
                    throw new ConfigurationErrorsException("Invalid restrictions settings.");
                }
            }
        }
    }
}
