/*
 * Runs JSON-described commands against a MongoDB database and returns their results as Newtonsoft
 * JSON arrays wrapped in a CResult. ExeCommand parses the command text, picks the handler by
 * command name and passes on the argument object. The one handler reads the user record, takes its
 * single facility id and then loads that facility by ObjectId. Each lookup opens a client from the
 * stored connection string, runs a find through GetMongoData and converts the matched documents
 * with GetJArray. No state is shared beyond the static settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;
using MongoDB.Driver;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Serializers;
using dorvevia.basic;

namespace dorvevia.cysania
{
    public class CCysania
    {
        #region 변수
        /// <summary>
        /// Read once, when the class is first used, from the application settings; each
        /// GetMongoClient call builds a new client from it.
        /// </summary>
        private static string MongoDbConnString { get; set; } = Properties.Settings.Default.MongoDbConnString;
        private static string MongoDataBasName { get; set; } = "hie";
        /// <summary>
        /// Indexed by the MongoCollection value, so the order must match that enum: Request is 0
        /// and gives "c_request", User is 1 and gives "c_user", Facility is 2 and gives
        /// "c_facility".
        /// </summary>
        private static string[] MongoCollectionArray { get; set; } = new[] { "c_request", "c_user", "c_facility" };
        #endregion

        #region 구조체 (enum)
        /// <summary>
        /// A member added here without a matching entry in MongoCollectionArray makes
        /// GetCollectionSring throw IndexOutOfRangeException.
        /// </summary>
        public enum MongoCollection
        { Request, User, Facility }

        public enum DataStructure
        { None, Request }
        #endregion

        #region public static string GetCollectionSring(MongoCollection eCollection)
        public static string GetCollectionSring(MongoCollection eCollection)
        {
            return MongoCollectionArray[(int)eCollection];
        }
        #endregion

        #region 생성자
        public CCysania()
        {

        }
        #endregion

        #region private static MongoClient GetMongoClient()
        private static MongoClient GetMongoClient()
        {
            return new MongoClient(MongoDbConnString);
        }
        #endregion

        #region private static IMongoCollection<BsonDocument> GetCollection(MongoCollection eCollection)
        private static IMongoCollection<BsonDocument> GetCollection(MongoCollection eCollection)
        {
            var client = GetMongoClient();
            var database = client.GetDatabase(MongoDataBasName);
            return database.GetCollection<BsonDocument>(GetCollectionSring(eCollection));
        }
        #endregion

        #region public static string GetDataStructure(DataStructure eDataStructure)
        /// <summary>
        /// Only Request has a stored structure text; None and any other value give an empty string.
        /// </summary>
        public static string GetDataStructure(DataStructure eDataStructure)
        {
            switch (eDataStructure)
            {
                case DataStructure.Request:
                    return Properties.Settings.Default.structureRequest;
                default:
                    break;
            }

            return "";
        }
        #endregion

        #region public static CResult ExeCommand(string sCommand)
        public static CResult ExeCommand(string sCommand)
        {
            CResult cr = new CResult();

            // JObject.Parse throws on text that is not a JSON object, so malformed commands fail
            // here rather than producing a warning.
            JObject jCommand = JObject.Parse(sCommand);

            // If the command key is missing, GetValue gives null and the ToString call throws.
            string sCommandName = jCommand.GetValue(resource.CRad.GetName(resource.CRad.Name.Cmd)).ToString();
            // The "as" cast leaves jArgs null when the arguments are absent or are not a JSON
            // object.
            var jArgs = jCommand.GetValue(resource.CRad.GetName(resource.CRad.Name.Args)) as JObject;

            switch (resource.CRad.GetName(sCommandName))
            {
                case resource.CRad.Name.CmdGetServiceIdAndFacilityId:
                    cr = GetServiceIdFacilityId(jArgs);
                    break;
                default:
                    // An unrecognised command is not an exception: the caller gets a result
                    // carrying this warning and the original command text.
                    cr.AddWarning2(resource.CResources.enMesasge.MgsUnknowCommand, "ExeCommand", sCommand, "", 0);
                    break;
            }

            return cr;
        }
        #endregion

        #region public static JArray GetJArray(List<BsonDocument> bsonList)
        public static JArray GetJArray(List<BsonDocument> bsonList)
        {
            // Strict mode writes BSON-only types as extended JSON objects, for example an ObjectId
            // as {"$oid": "..."}, so every document stays plain JSON that JObject.Parse accepts.
            var setting = new MongoDB.Bson.IO.JsonWriterSettings
            {
                OutputMode = MongoDB.Bson.IO.JsonOutputMode.Strict
            };

            JArray jArrr = new JArray();
            // Each document is serialised to text and parsed again; an empty list gives an empty
            // JArray.
            foreach (var item in bsonList)
            {
                var sItem = item.ToJson(setting);
                var j = JObject.Parse(sItem);
                jArrr.Add(j);
            }
            return jArrr;
        }
        #endregion 

        #region private static string GetObjectId(string sId)
        private static string GetObjectId(string sId)
        {
            // For sId "abc" the result is the text {"$oid": "abc"}.
            string sResult = string.Format("\"$oid\": \"{0}\"", sId);
            sResult = "{" + sResult + "}";
            return sResult;
        }
        #endregion


        #region private static CResult GetMongoData(IMongoCollection<BsonDocument> oDocs, string sFilter, BsonDocument bsonFilter = null)
        private static CResult GetMongoData(IMongoCollection<BsonDocument> oDocs, string sFilter, BsonDocument bsonFilter = null)
        {
            CResult cr = new CResult();

            BsonDocument bdocFilter = null;

            // A BsonDocument filter takes precedence, and sFilter is then ignored; otherwise
            // sFilter must be JSON text that deserialises to a document.
            if (bsonFilter == null)
            {
                bdocFilter = BsonSerializer.Deserialize<BsonDocument>(sFilter);
            }
            else
            {
                bdocFilter = bsonFilter;
            }

            // All matches are loaded into memory at once before conversion.
            List<BsonDocument> bsonList = oDocs.Find(bdocFilter).ToList();
            JArray jArr = GetJArray(bsonList);
            bsonList.Clear();

            cr.SetValue(CResult.enValueStyle.JsonArray, jArr);

            return cr;
        }
        #endregion

        #region private static CResult GetServiceIdFacilityId(JObject jArgs)
        private static CResult GetServiceIdFacilityId(JObject jArgs)
        {
            CResult cr = new CResult();

            JObject jUser = new JObject();
            string sId = "";

            // A failed user lookup is returned unchanged, with no warning added here.
            cr = GetUserInfo(jArgs);
            if (cr.IsSucceed)
            {
                JArray jArr = cr.Value as JArray;
                if (jArr.Count > 0)
                {
                    // When several user records match, only the first is used.
                    JObject jUserInfo = jArr[0] as JObject;
                    if (jUserInfo.ContainsKey(resource.CRad.GetName(resource.CRad.Name.FacilityIds)))
                    {
                        JArray jUserFacilityIds = jUserInfo.GetValue(resource.CRad.GetName(resource.CRad.Name.FacilityIds)) as JArray;
                        // Exactly one facility id is required: more than one gives warning #1, an
                        // empty array gives #2.
                        if (jUserFacilityIds.Count.Equals(1))
                        {
                            sId = jUserFacilityIds[0].ToString();

                            JObject jFindId = new JObject();
                            jFindId.Add(resource.CRad.GetName(resource.CRad.Name.Id), sId);
                            // The stored id is passed as text under the Id name; GetFacility turns
                            // it into an ObjectId.
                            cr = GetFacility(jFindId);
                            if (cr.IsSucceed)
                            {
                                JArray jFinFacility = cr.Value as JArray;
                                if (jFinFacility.Count > 0)
                                {
                                    // One facility adds nothing, so the caller receives the
                                    // facility array from GetFacility as the value; more than one
                                    // match adds warning #6.
                                    if (jFinFacility.Count.Equals(1))
                                    {

                                    }
                                    else
                                    {
                                        cr.AddWarning(resource.CResources.enMesasge.MgsUnknown, "", "", 0, "GetServiceIdFacilityId#6");
                                    }

                                }
                                else
                                {
                                    // Warnings #3 to #5 cover a missing facility id field, no user
                                    // record and no facility record, so each numbered tag names
                                    // the step that stopped.
                                    cr.AddWarning(resource.CResources.enMesasge.MgsNoDate, "", "", 0, "GetServiceIdFacilityId#5");
                                }

                            }
                        }
                        else
                        if (jUserFacilityIds.Count > 1)
                        {
                            cr.AddWarning(resource.CResources.enMesasge.MgsUnknown, "", "", 0, "GetServiceIdFacilityId#1");
                        }
                        else
                        {
                            cr.AddWarning(resource.CResources.enMesasge.MgsNoDate, "", "", 0, "GetServiceIdFacilityId#2");
                        }
                    }
                    else
                    {
                        cr.AddWarning(resource.CResources.enMesasge.MgsNoDate, "", "", 0, "GetServiceIdFacilityId#3");
                    }
                }
                else
                {
                    cr.AddWarning(resource.CResources.enMesasge.MgsNoDate, "", "", 0, "GetServiceIdFacilityId#4");
                }
            }

            return cr;
        }
        #endregion

        #region private static CResult GetUserInfo(JObject jArgs)
        private static CResult GetUserInfo(JObject jArgs)
        {
            CResult cr = new CResult();
            IMongoCollection<BsonDocument> docs = GetCollection(MongoCollection.User);

            JObject jReq = new JObject();
            // The filter is an exact-equality match on the user id field, taken as text from the
            // arguments. It is passed on as JSON text.
            jReq.Add(resource.CRad.GetName(resource.CRad.Name.UserId), jArgs.GetValue(resource.CRad.GetName(resource.CRad.Name.UserId))?.ToString());
            // GetMongoData deserialises this JSON text into the BSON filter.
            cr = GetMongoData(docs, jReq.ToString());

            return cr;
        }
        #endregion 

        #region private static CResult GetFacility(JObject jArgs)
        private static CResult GetFacility(JObject jArgs)
        {
            CResult cr = new CResult();
            IMongoCollection<BsonDocument> docs = GetCollection(MongoCollection.Facility);

            JObject jReq = new JObject();
            string sId = resource.CRad.GetName(resource.CRad.Name._Id);
            // A missing Id key makes GetValue return null and this ToString call throw.
            string sIdValue = jArgs.GetValue(resource.CRad.GetName(resource.CRad.Name.Id)).ToString();

            BsonDocument bsonFilter = new BsonDocument();
            // The id is matched as an ObjectId, not as text; ObjectId.Parse throws FormatException
            // unless the value is a 24-digit hexadecimal string.
            bsonFilter.Add(sId, ObjectId.Parse(sIdValue));

            // The empty filter text is ignored because a BsonDocument filter is given.
            cr = GetMongoData(docs, "", bsonFilter);

            return cr;
        }
        #endregion
    }
}
