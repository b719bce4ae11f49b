/*
 * Declares the WCF service contract from which KGnHhada's channel is built; each operation matches
 * a forwarding method there, using object-array parameters where the COM side uses plain object.
 * SessionMode.Required demands a session-capable binding, so every call on one channel belongs to
 * one session and a replaced channel starts a new one.
 */
namespace KGnHhadaBD.ServiceReference {
    /// <summary>
    /// GeneratedCode marks the interface as tool-generated, so regenerating the service reference
    /// rewrites this file.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKGnHhadaWCF", SessionMode=global::System.ServiceModel.SessionMode.Required)]
    public interface IKGnHhadaWCF {
        
        /// <summary>
        /// Action and ReplyAction fix the SOAP action names each request and reply must carry.
        /// ServiceKnownType(object[]) lets parameters typed as object, such as Delta and OwnerData,
        /// carry object arrays through the serializer.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnHhadaWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKGnHhadaWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        /// <summary>
        /// Params is an object[] passed by ref, which is why KGnHhada wraps a single value into a
        /// one-element array before calling.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnHhadaWCF/AS_GetRecords", ReplyAction="http://kactus/IKGnHhadaWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        /// <summary>
        /// Data is a strict object[], so the COM side must turn DBNull into {""} before calling.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnHhadaWCF/AS_DataRequest", ReplyAction="http://kactus/IKGnHhadaWCF/AS_DataRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        /// <summary>
        /// Unlike most operations, no known type is declared here, although the result is typed
        /// object.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnHhadaWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKGnHhadaWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnHhadaWCF/AS_GetParams", ReplyAction="http://kactus/IKGnHhadaWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnHhadaWCF/AS_RowRequest", ReplyAction="http://kactus/IKGnHhadaWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnHhadaWCF/AS_Execute", ReplyAction="http://kactus/IKGnHhadaWCF/AS_ExecuteResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        /// <summary>
        /// Returns an int status plus an output array and error text; InicializaServer treats a
        /// return of 1 as a failed login.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnHhadaWCF/ProgramLogin", ReplyAction="http://kactus/IKGnHhadaWCF/ProgramLoginResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnHhadaWCF/Generic", ReplyAction="http://kactus/IKGnHhadaWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        /// <summary>
        /// This operation and ActualizarSalidas use only concrete types, so no known type is
        /// declared.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnHhadaWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKGnHhadaWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnHhadaWCF/ActualizarSalidas", ReplyAction="http://kactus/IKGnHhadaWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        /// <summary>
        /// The result comes back only through the out array, which KGnHhada hands to COM as a plain
        /// object.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnHhadaWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKGnHhadaWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnHhadaWCF/GenerarRMT", ReplyAction="http://kactus/IKGnHhadaWCF/GenerarRMTResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnHhadaWCF/AsignaEmpresa", ReplyAction="http://kactus/IKGnHhadaWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        /// <summary>
        /// Status, output array and error text are passed back to the COM caller unchanged by
        /// EjecutarSQL in KGnHhada.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnHhadaWCF/EjecutarSQL", ReplyAction="http://kactus/IKGnHhadaWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
