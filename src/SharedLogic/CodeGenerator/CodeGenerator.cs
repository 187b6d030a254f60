using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace SharedLogic.CodeGenerator
{
    public static class CodeGenerator
    {
        /// <summary>
        /// The C# text of a class that names each command of a module by its method code: a
        /// constant per command and a method that packs the code with the command's arguments.
        /// </summary>
        public static string GenerateClassForSharedLogicModule(string moduleName, Dictionary<int, MethodInfo> methods)
        {
            var code = new StringBuilder();
            code.AppendLine("using System.Collections.Generic;");
            code.AppendLine();
            code.AppendLine("public static class " + moduleName + "Commands");
            code.AppendLine("{");
            foreach (var pair in methods)
            {
                var name = pair.Value.Name + "_" + (uint) pair.Key;
                var parameters = pair.Value.GetParameters();
                code.AppendLine("    public const int " + name + "Code = " + pair.Key + ";");
                code.AppendLine("    public static KeyValuePair<int, object[]> " + name + "(" +
                                string.Join(", ", parameters.Select(p => "global::" + p.ParameterType.FullName + " " + p.Name)) + ")");
                code.AppendLine("    {");
                code.AppendLine("        return new KeyValuePair<int, object[]>(" + name + "Code, new object[] {" +
                                string.Join(", ", parameters.Select(p => p.Name)) + "});");
                code.AppendLine("    }");
            }
            code.AppendLine("}");
            return code.ToString();
        }
    }
}
