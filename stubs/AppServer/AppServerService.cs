// Stand-in application server: answers each call of IAppServerService from its input.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using KNmDisprBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class AppServerService : IAppServerService
    {
        public static string User;
        public static string Password;
        // The providers' data and params, by provider name, shared by all sessions.
        private static readonly Dictionary<string, object> ProviderData = new Dictionary<string, object>();
        private static readonly Dictionary<string, object> ProviderParams = new Dictionary<string, object>();
        private bool loggedIn;
        private object[] company;

        private void CheckLogin()
        {
            if (!loggedIn)
            {
                throw new FaultException("Sesion no iniciada");
            }
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            CheckLogin();
            lock (ProviderData)
            {
                ProviderData[ProviderName] = Delta;
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            CheckLogin();
            object data;
            lock (ProviderData)
            {
                if (!ProviderData.TryGetValue(ProviderName, out data))
                {
                    throw new FaultException("El proveedor " + ProviderName + " no tiene datos");
                }
                ProviderParams[ProviderName] = Params;
            }
            RecsOut = data is object[] ? ((object[])data).Length : 1;
            return data;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            CheckLogin();
            return Data;
        }

        public object AS_GetProviderNames()
        {
            CheckLogin();
            lock (ProviderData)
            {
                return string.Join(",", ProviderData.Keys);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            CheckLogin();
            lock (ProviderData)
            {
                object providerParams;
                ProviderParams.TryGetValue(ProviderName, out providerParams);
                return providerParams;
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            CheckLogin();
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            CheckLogin();
            lock (ProviderData)
            {
                ProviderParams[ProviderName] = Params;
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            loggedIn = pDataIN.Length > 1 && User.Equals(pDataIN[0]) && Password.Equals(pDataIN[1]);
            if (!loggedIn)
            {
                pDataOUT = new object[0];
                pStError = "Usuario o clave no valido";
                return 1;
            }
            pDataOUT = new object[] { pDataIN[0], DateTime.Now };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            CheckLogin();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            CheckLogin();
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = new object[pArrPrograma.Length];
            for (int i = 0; i < pArrPrograma.Length; i++)
            {
                pDataOUT[i] = pArrPrograma[i] + ".exe";
            }
        }

        public int GenerarRMT(object[] pDataIN)
        {
            CheckLogin();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            CheckLogin();
            company = pDataIN;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            CheckLogin();
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }
    }
}
