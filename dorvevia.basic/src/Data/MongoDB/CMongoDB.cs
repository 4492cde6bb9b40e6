/*
 * Reads documents from a MongoDB collection through the official driver and returns them in a
 * CResult, either as BsonDocuments or converted to Newtonsoft JObjects. One MongoClient is held
 * per instance. InitializeMember rebuilds it whenever the connection string changes, whether
 * through a constructor or the ConnectionString setter. GetData is the only query path, and its
 * failures are caught and recorded in the result rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;


using dorvevia.resource;

using MongoDB.Bson;
using MongoDB.Driver;

namespace dorvevia.basic.Data.MongoDB
{
    // http://mongodb.github.io/mongo-csharp-driver/2.4/reference/driver/crud/
    public class CMongoDB
    {
        // Return Style
        public enum enReturnStyle
        {
            Json,
            Bson
        }

 

        #region "Instance Memberes and Methods"
        // Property
        // DB client
        private MongoClient DBClient
        {
            get;
            set;
        } = null;

        private string m_sConnectionString="";
        public string ConnectionString
        {
            get
            {
                return m_sConnectionString;
            }

            set
            {
                m_sConnectionString = value;
                // Setting the string replaces the client at once, so later GetData calls go to the
                // new server.
                InitializeMember();
            }
        }


        // Constructor
        public CMongoDB()
        {
            InitializeMember();
        }


        public CMongoDB(string sConnectionString)
        {
            m_sConnectionString = sConnectionString;
            InitializeMember();
        }




        // private Methods
        private void InitializeMember()
        {
            if (DBClient != null)
            {
                DBClient = null;
            }

            // The parameterless constructor has no connection string yet: the client is made when it is set.
            if (!string.IsNullOrEmpty(m_sConnectionString))
            {
                DBClient = new MongoClient(m_sConnectionString);
            }
        }





        // Public Methods
        public CResult GetData (string sDatabase, string sCollection, enReturnStyle eReturnStyle, string sFilter, string sSort="{}")
        {
            CResult ret = new CResult();

            // Blank sorts are replaced by "{}", the empty sort document, which applies no
            // ordering.
            if (sSort.Trim().Equals(""))
            {
                sSort = "{}";
            }

            try
            {
                // With no connection string DBClient is null, so this line throws and the catch
                // turns that into an error result.
                var db = DBClient.GetDatabase(sDatabase);
                var coll = db.GetCollection<BsonDocument>(sCollection);

                // The filter and sort strings are JSON documents, e.g. "{ age: { $gt: 30 } }" and
                // "{ age: -1 }", which the driver converts into its definitions.
                var lstBson = coll.Find(sFilter).Sort(sSort).ToList();

                if(eReturnStyle.Equals(enReturnStyle.Json))
                {
                    List<Newtonsoft.Json.Linq.JObject> lstJson = new List<Newtonsoft.Json.Linq.JObject>();
                    // Strict mode writes extended JSON that is plain JSON (an ObjectId becomes
                    // {"$oid": ...}), so JObject.Parse can read each document.
                    var settings = new global::MongoDB.Bson.IO.JsonWriterSettings { OutputMode = global::MongoDB.Bson.IO.JsonOutputMode.Strict };
                    for (int i = 0; i < lstBson.Count; i++)
                    {
                        string sJson = lstBson[i].ToJson<BsonDocument>(settings);
                        Newtonsoft.Json.Linq.JObject ojson = Newtonsoft.Json.Linq.JObject.Parse(sJson);
                        lstJson.Add(ojson);
                    }

                    ret.ValueStyle = CResult.enValueStyle.ListJson;
                    ret.Value = lstJson;
                }
                else
                {
                    ret.ValueStyle = CResult.enValueStyle.ListBson;
                    ret.Value = lstBson;
                }
            }
            catch (Exception ex)
            {
                // The error text carries the database, collection, filter and return style, so a
                // failing query can be identified.
                ret.AddError(ex, $"DATABASE:{sDatabase}\r\nCOLLECTIONS:{sCollection}\r\n" +
                    $"FILTER:{sFilter}\r\n" +
                    $"RETURN:{eReturnStyle.ToString()}\r\n");
            }

            return ret;
        }
        #endregion "Instance Memberes and Methods"

    }
}
