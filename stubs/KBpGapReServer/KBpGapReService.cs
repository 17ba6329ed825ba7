// Stand-in for the application server's service, not the server: it keeps each session's login
// and provider data in memory and answers every call from its input and that state.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.ServiceModel;
using KBpGapReBD.ServiceReference;

namespace KBpGapReServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class KBpGapReService : IKBpGapReWCF
    {
        static readonly KeyValueConfigurationCollection Settings =
            ConfigurationManager.OpenExeConfiguration(typeof(KBpGapReService).Assembly.Location).AppSettings.Settings;

        /// <summary>Seconds a session may stay idle before its next call drops it.</summary>
        public static int IdleSeconds = Settings["IdleSeconds"] == null ? 600 : int.Parse(Settings["IdleSeconds"].Value);

        string user;
        DateTime lastCall = DateTime.Now;
        readonly Dictionary<string, object> records = new Dictionary<string, object>();
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        readonly Dictionary<string, int> salidas = new Dictionary<string, int>();
        string empresa;
        int procesados;

        /// <summary>Drops a session idle for too long, as the real server ends an expired one.</summary>
        void Touch()
        {
            if ((DateTime.Now - lastCall).TotalSeconds > IdleSeconds)
            {
                OperationContext.Current.Channel.Abort();
                throw new FaultException("La sesión ha expirado");
            }
            lastCall = DateTime.Now;
        }

        void Session()
        {
            Touch();
            if (user == null)
                throw new FaultException("La sesión no ha ingresado: llame primero a ProgramLogin");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Touch();
            string name = pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            KeyValueConfigurationElement password = Settings["user:" + name];
            if (password == null || pDataIN.Length < 2 || password.Value != Convert.ToString(pDataIN[1]))
            {
                pDataOUT = new object[0];
                pStError = "Usuario o contraseña incorrectos";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Session();
            pDataOUT = new object[] { user }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Session();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Session();
            int n;
            salidas.TryGetValue(pStCodProg, out n);
            salidas[pStCodProg] = n + 1;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Session();
            pDataOUT = pArrPrograma.Select(p =>
            {
                int n;
                salidas.TryGetValue(Convert.ToString(p), out n);
                return (object)(pStTipUsua + "/" + pStCodUsua + "/" + p + "?" + pStParams + "&salidas=" + n);
            }).ToArray();
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Session();
            empresa = Convert.ToString(pDataIN[0]);
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Session();
            if (empresa == null)
                throw new FaultException("No hay empresa asignada");
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Session();
            string sql = pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            if (sql.Trim() == "")
            {
                pDataOUT = new object[0];
                pStError = "La sentencia SQL está vacía";
                return 1;
            }
            pDataOUT = new object[] { user, sql };
            pStError = "";
            return 0;
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Session();
            procesados += pDataIn.Length;
            pDataOut = new object[] { user, procesados };
            pStError = "";
            return pDataIn.Length;
        }

        public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Session();
            pDataOut = new object[] { user, procesados };
            pStError = "";
            return procesados;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Session();
            records[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Session();
            object data;
            records.TryGetValue(ProviderName, out data);
            RecsOut = data == null ? 0 : 1;
            // Hands back the command and parameters it received.
            OwnerData = CommandText.Trim() + "|" + string.Join("|", Params);
            return data;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Session();
            return ProviderName + ":" + string.Join("|", Data);
        }

        public object AS_GetProviderNames()
        {
            Session();
            return string.Join(",", records.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Session();
            object value;
            parameters.TryGetValue(ProviderName, out value);
            return value;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Session();
            object data;
            records.TryGetValue(ProviderName, out data);
            return ProviderName + "/" + RequestType + "/" + Row + "=" + data;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Session();
            parameters[ProviderName] = Params;
            OwnerData = CommandText;
        }
    }
}
