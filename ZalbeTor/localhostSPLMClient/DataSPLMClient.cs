namespace ZalbeTor.localhostSPLMClient {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ClassCrypt", Namespace="http://schemas.datacontract.org/2004/07/")]
    [System.SerializableAttribute()]
    public class ClassCrypt : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string ErrorMsgField;
        
        private bool bRegisteredField;
        
        private System.DateTime dDemoDate1Field;
        
        private System.DateTime dDemoDate2Field;
        
        private string sLicensedCompanyField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string ErrorMsg {
            get {
                return this.ErrorMsgField;
            }
            set {
                if ((object.ReferenceEquals(this.ErrorMsgField, value) != true)) {
                    this.ErrorMsgField = value;
                    this.RaisePropertyChanged("ErrorMsg");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public bool bRegistered {
            get {
                return this.bRegisteredField;
            }
            set {
                if ((this.bRegisteredField.Equals(value) != true)) {
                    this.bRegisteredField = value;
                    this.RaisePropertyChanged("bRegistered");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public System.DateTime dDemoDate1 {
            get {
                return this.dDemoDate1Field;
            }
            set {
                if ((this.dDemoDate1Field.Equals(value) != true)) {
                    this.dDemoDate1Field = value;
                    this.RaisePropertyChanged("dDemoDate1");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public System.DateTime dDemoDate2 {
            get {
                return this.dDemoDate2Field;
            }
            set {
                if ((this.dDemoDate2Field.Equals(value) != true)) {
                    this.dDemoDate2Field = value;
                    this.RaisePropertyChanged("dDemoDate2");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string sLicensedCompany {
            get {
                return this.sLicensedCompanyField;
            }
            set {
                if ((object.ReferenceEquals(this.sLicensedCompanyField, value) != true)) {
                    this.sLicensedCompanyField = value;
                    this.RaisePropertyChanged("sLicensedCompany");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="clsUserDetailLogContract", Namespace="http://schemas.datacontract.org/2004/07/")]
    [System.SerializableAttribute()]
    public class clsUserDetailLogContract : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Data.DataTable DtbLogTableField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Data.DataTable DtbLogTable {
            get {
                return this.DtbLogTableField;
            }
            set {
                if ((object.ReferenceEquals(this.DtbLogTableField, value) != true)) {
                    this.DtbLogTableField = value;
                    this.RaisePropertyChanged("DtbLogTable");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="clsSPLMDetailsContract", Namespace="http://schemas.datacontract.org/2004/07/")]
    [System.SerializableAttribute()]
    public class clsSPLMDetailsContract : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Data.DataTable DtbFeatureUsageField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Data.DataTable DtbLogTableField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Data.DataTable DtbLogTableTmpField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Data.DataTable DtbFeatureUsage {
            get {
                return this.DtbFeatureUsageField;
            }
            set {
                if ((object.ReferenceEquals(this.DtbFeatureUsageField, value) != true)) {
                    this.DtbFeatureUsageField = value;
                    this.RaisePropertyChanged("DtbFeatureUsage");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Data.DataTable DtbLogTable {
            get {
                return this.DtbLogTableField;
            }
            set {
                if ((object.ReferenceEquals(this.DtbLogTableField, value) != true)) {
                    this.DtbLogTableField = value;
                    this.RaisePropertyChanged("DtbLogTable");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Data.DataTable DtbLogTableTmp {
            get {
                return this.DtbLogTableTmpField;
            }
            set {
                if ((object.ReferenceEquals(this.DtbLogTableTmpField, value) != true)) {
                    this.DtbLogTableTmpField = value;
                    this.RaisePropertyChanged("DtbLogTableTmp");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
namespace ZalbeTor.localhostSPLMClient {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="localhostSPLMClient.IMyServiceSPLM")]
    public interface IMyServiceSPLM {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyServiceSPLM/test", ReplyAction="http://tempuri.org/IMyServiceSPLM/testResponse")]
        string test();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyServiceSPLM/GetClassCryptSPLM", ReplyAction="http://tempuri.org/IMyServiceSPLM/GetClassCryptSPLMResponse")]
        ZalbeTor.localhostSPLMClient.ClassCrypt GetClassCryptSPLM();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyServiceSPLM/bDatabaseUpdation", ReplyAction="http://tempuri.org/IMyServiceSPLM/bDatabaseUpdationResponse")]
        bool bDatabaseUpdation(ZalbeTor.localhostSPLMClient.clsSPLMDetailsContract clsSPLMDetailsContract);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyServiceSPLM/bSaveUserDeniedLogDetails", ReplyAction="http://tempuri.org/IMyServiceSPLM/bSaveUserDeniedLogDetailsResponse")]
        bool bSaveUserDeniedLogDetails(ZalbeTor.localhostSPLMClient.clsUserDetailLogContract dbcontract);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class MyServiceSPLMClient : System.ServiceModel.ClientBase<ZalbeTor.localhostSPLMClient.IMyServiceSPLM>, ZalbeTor.localhostSPLMClient.IMyServiceSPLM {
        
        public MyServiceSPLMClient() {
        }
        
        public MyServiceSPLMClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public MyServiceSPLMClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public MyServiceSPLMClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public MyServiceSPLMClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public string test() {
            return base.Channel.test();
        }
        
        public ZalbeTor.localhostSPLMClient.ClassCrypt GetClassCryptSPLM() {
            return base.Channel.GetClassCryptSPLM();
        }
        
        public bool bDatabaseUpdation(ZalbeTor.localhostSPLMClient.clsSPLMDetailsContract clsSPLMDetailsContract) {
            return base.Channel.bDatabaseUpdation(clsSPLMDetailsContract);
        }
        
        public bool bSaveUserDeniedLogDetails(ZalbeTor.localhostSPLMClient.clsUserDetailLogContract dbcontract) {
            return base.Channel.bSaveUserDeniedLogDetails(dbcontract);
        }
    }
}
