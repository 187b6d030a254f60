using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace ExportLib
{
    /// <summary>
    /// One exported sheet: the full name of the definition type and its rows.
    /// </summary>
    public class ConcreteDefinitionCollection
    {
        public string TypeName;
        public List<JObject> Data;
    }
}
