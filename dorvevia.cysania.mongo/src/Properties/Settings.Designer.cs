#pragma warning disable 1591

namespace dorvevia.cysania.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.7.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"{
  ""date"": """",
  ""seq"": 0,
  ""requesstCode"": """",
  ""emergencyCode"": """",
  ""inOutCode"": """",
  ""requestState"": """",
  ""serviceId"": """",
  ""perKey"": """",
  ""clinicalInfo"": """",
  ""requestInfo"": {
      ""createDTime"": """",
      ""creator"":"""",
      ""serviceId"":"""",
      ""facilityId"":""""
  },
  ""patientInfo"": {
    ""patientId"": """",
    ""patientName"": """",
    ""patientBOD"": """",
    ""patientSex"": """"
  },
  ""studyInfo"": {
    ""modality"": """",
    ""bodypart"": """",
    ""studyId"": """",
    ""accessNo"": """",
    ""studyUid"": """",
    ""studyDesc"": """",
    ""studyDate"": """",
    ""studyTime"": """",
    ""imageCount"": """"
  },
  ""makeInfo"": {
    ""makeType"": """",
    ""makeStartDTime"": """",
    ""makeEndDTime"": """"
  },
  ""sendInfo"": {
    ""clientPc"": """",
    ""clientPath"": """",
    ""sendWholeStartDTime"": """",
    ""sendWholeEndDTime"": """",
    ""sendFiles"": [
      {
         ""originalFileName"":"""",
         ""fileSize"":0,
         ""serverPath"":"""",
         ""sendStartDTime"": """",
         ""sendEndDTime"": """"
      }
    ]
 },
 ""parseInfo"": {
   ""parserName"":"""",
   ""parseWholeStartDTime"": """",
   ""parseWholeEndDTime"": """",
   ""parseFiles"": [
     {
        ""serverPath"":"""",
        ""parseStartDTime"": """",
        ""parseEndDTime"": """",
        ""parseResult"":""""
     }
   ]
},
""asignInfo"": {
   ""readers"": [
      { 
         ""readerId"": """",
         ""reader"": """",
         ""createDTime"": """" 
      }
   ]
},
""readingInfo"": {
   ""readingStartDTime"": """",
   ""readingEndDTime"": """",
   ""readerList"": [
     {
         ""readerId"":"""",
         ""reader"": """",
         ""createDTime"": """"
      }
   ]
},
""applyInfo"": {
   ""applyStartDTime"": """",
   ""applyEndDTime"": """",
   ""applyList"": [
     {
         ""createDTime"": """"
      }
   ]
},
""billingInfo"": {
   ""createDTime"":"""",
   ""yearMonth"":""""
}
}")]
        public string structureRequest {
            get {
                return ((string)(this["structureRequest"]));
            }
            set {
                this["structureRequest"] = value;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("mongodb://<user>:<password>@203.0.113.10:27017/hie")]
        public string MongoDbConnString {
            get {
                return ((string)(this["MongoDbConnString"]));
            }
        }
    }
}

#pragma warning restore 1591
