// Plain stand-in for the Kactus application server, which is not here: it serves the
// contract IAppServerWcf over net.tcp under Mono, from the calls' own input.
// Run: mono stubs/AppServer/bin/Debug/net48/AppServer.exe PORT (ends when its standard input ends).
using KNmIfacsBD.ServiceReference;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Xml;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class Servidor : IAppServerWcf
    {
        class Proveedor
        {
            public List<object> Registros = new List<object>();
            public object Parametros;
        }

        static readonly Dictionary<string, Proveedor> proveedores = new Dictionary<string, Proveedor>();
        bool conectado;
        object empresa;

        void Verificar()
        {
            if (!conectado)
            {
                throw new FaultException("La sesión no ha ingresado al servidor, por favor ingrese nuevamente");
            }
        }

        static Proveedor Buscar(string ProviderName)
        {
            Proveedor p;
            if (!proveedores.TryGetValue(ProviderName, out p))
            {
                throw new FaultException("Proveedor desconocido: " + ProviderName);
            }
            return p;
        }

        static Proveedor BuscarOCrear(string ProviderName)
        {
            if (!proveedores.ContainsKey(ProviderName))
            {
                proveedores[ProviderName] = new Proveedor();
            }
            return proveedores[ProviderName];
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Verificar();
            lock (proveedores) BuscarOCrear(ProviderName).Registros.Add(Delta);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Verificar();
            lock (proveedores)
            {
                List<object> registros = Buscar(ProviderName).Registros;
                object[] ret = registros.Take(Count == -1 ? registros.Count : Count).ToArray();
                RecsOut = ret.Length;
                return ret;
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Verificar();
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Verificar();
            lock (proveedores) return string.Join(",", proveedores.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Verificar();
            lock (proveedores) return Buscar(ProviderName).Parametros;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Verificar();
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Verificar();
            lock (proveedores) BuscarOCrear(ProviderName).Parametros = Params;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            if (string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pStError = "Usuario no válido";
                return 1;
            }
            conectado = true;
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Verificar();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Verificar();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Verificar();
            Console.WriteLine("ActualizarSalidas " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Verificar();
            pDataOUT = pArrPrograma.Select(p => (object)Path.Combine(Convert.ToString(p), pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Verificar();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Verificar();
            empresa = pDataIN[0];
            Console.WriteLine("AsignaEmpresa " + empresa);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Verificar();
            pDataOUT = null;
            if (string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pStError = "Sentencia SQL vacía";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Verificar();
            pDataOut = pDataIn;
            pStError = "";
            return 0;
        }
    }

    // Mono's WCF ignores ServiceKnownType: each operation reads and writes its parts
    // with a DataContractSerializer that knows object[].
    class Formato : IOperationBehavior, IDispatchMessageFormatter
    {
        static readonly Type[] conocidos = { typeof(object[]) };
        OperationDescription operacion;

        XmlObjectSerializer Serializador(Type tipo, string nombre)
        {
            return new DataContractSerializer(tipo.IsByRef ? tipo.GetElementType() : tipo, nombre, operacion.DeclaringContract.Namespace, conocidos);
        }

        public void DeserializeRequest(Message message, object[] parameters)
        {
            XmlDictionaryReader reader = message.GetReaderAtBodyContents();
            reader.ReadStartElement(operacion.Name, operacion.DeclaringContract.Namespace);
            int i = 0;
            foreach (var p in operacion.SyncMethod.GetParameters().Where(p => !p.IsOut))
            {
                parameters[i++] = Serializador(p.ParameterType, p.Name).ReadObject(reader);
            }
        }

        public Message SerializeReply(MessageVersion messageVersion, object[] parameters, object result)
        {
            return Message.CreateMessage(messageVersion, operacion.Messages[1].Action, new Cuerpo(this, parameters, result));
        }

        class Cuerpo : BodyWriter
        {
            readonly Formato formato;
            readonly object[] salidas;
            readonly object resultado;

            public Cuerpo(Formato formato, object[] salidas, object resultado) : base(true)
            {
                this.formato = formato;
                this.salidas = salidas;
                this.resultado = resultado;
            }

            protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
            {
                OperationDescription operacion = formato.operacion;
                writer.WriteStartElement(operacion.Name + "Response", operacion.DeclaringContract.Namespace);
                if (operacion.SyncMethod.ReturnType != typeof(void))
                {
                    formato.Serializador(operacion.SyncMethod.ReturnType, operacion.Name + "Result").WriteObject(writer, resultado);
                }
                int i = 0;
                foreach (var p in operacion.SyncMethod.GetParameters().Where(p => p.ParameterType.IsByRef))
                {
                    formato.Serializador(p.ParameterType, p.Name).WriteObject(writer, salidas[i++]);
                }
                writer.WriteEndElement();
            }
        }

        public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
        {
            operacion = operationDescription;
            dispatchOperation.Formatter = this;
        }

        public void AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters) { }
        public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation) { }
        public void Validate(OperationDescription operationDescription) { }
    }

    // Mono's own fault reply never reaches a .NET client: this one does.
    class ManejoErrores : IServiceBehavior, IErrorHandler
    {
        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            fault = Message.CreateMessage(version, MessageFault.CreateFault(FaultCode.CreateReceiverFaultCode("Error", "http://kactus"), error.Message), "http://www.w3.org/2005/08/addressing/soap/fault");
            fault.Headers.RelatesTo = OperationContext.Current.IncomingMessageHeaders.MessageId;
        }

        public bool HandleError(Exception error)
        {
            return true;
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcher dispatcher in serviceHostBase.ChannelDispatchers)
            {
                dispatcher.ErrorHandlers.Add(this);
            }
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, System.Collections.ObjectModel.Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters) { }
        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase) { }
    }

    static class Program
    {
        static void Main(string[] args)
        {
            ServiceHost host = new ServiceHost(typeof(Servidor));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IAppServerWcf), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + args[0] + "/KNmIfacsWCF");
            foreach (OperationDescription operacion in endpoint.Contract.Operations)
            {
                operacion.Behaviors.Add(new Formato());
            }
            host.Description.Behaviors.Add(new ManejoErrores());
            host.Open();
            Console.WriteLine("AppServer escuchando en " + endpoint.Address);
            Console.In.ReadToEnd();
            host.Close();
        }
    }
}
