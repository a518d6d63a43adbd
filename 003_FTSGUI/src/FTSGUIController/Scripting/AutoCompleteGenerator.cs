/*
 * Builds autocomplete entries for a scripting object by reflecting over the public properties and
 * methods of its type. GenerateObjectMethodsAndProperties starts the list with the bare object
 * name. GeneratePropertyList and GenerateMethodList then add one entry per member, each prefixed
 * with a dotted path. The two builders call each other to go one level into member types outside
 * the System namespaces, passing the longer path and a higher depth. ListTypesInAssembly
 * separately returns the simple names of an assembly's exported types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Windows.Forms;
using FastColoredTextBoxNS;

namespace FTSGUIController.Scripting
{
    class AutoCompleteGenerator
    {
        /// <summary>
        /// Recursion goes on only while this exceeds the current depth, so only members reached
        /// from depth 0 are expanded: obj.Pos yields obj.Pos.X but not obj.Pos.X.Y.
        /// </summary>
        private const uint MaximumDepth = 1;

        public AutoCompleteGenerator()
        {
        }

        /// <summary>
        /// Entries come in this order: the object name, then properties with their nested members,
        /// then methods with theirs.
        /// </summary>
        public List<AutocompleteItem> GenerateObjectMethodsAndProperties(Type typeOfObject, String objectName)
        {
            List<AutocompleteItem> Methods_n_Properties = new List<AutocompleteItem>();
            Methods_n_Properties.Add(new MethodAutocompleteItem_Intellisense(objectName));
            Methods_n_Properties.AddRange(GeneratePropertyList(typeOfObject, objectName, 0));
            Methods_n_Properties.AddRange(GenerateMethodList(typeOfObject, objectName, 0));

            return Methods_n_Properties;
        }

        public String[] ListTypesInAssembly(Assembly assembly)
        {
            // The names are simple, so exported types that share a name across namespaces appear
            // more than once.
            Type[] Types = assembly.GetExportedTypes();
            LinkedList<String> List = new LinkedList<String>();

            for (int i = 0; i < Types.Length; i++)
            {
                Type T = Types[i];
                List.AddLast(T.Name);
            }

            String[] Result = new String[List.Count];
            List.CopyTo(Result, 0);

            return Result;
        }

        private string GetAccessStr(PropertyInfo propertyInfo)
        {
            // Write-only and read-write properties both get no suffix.
            if (propertyInfo.CanRead && !propertyInfo.CanWrite)
                return " (read only)";
            else
                return String.Empty;
        }

        private bool IsBuiltInType(Type type)
        {
            // Types with no namespace count as user types and are expanded.
            if (type.Namespace == null)
            {
                return false;
            }
            else
            {
                // This prefix test stops framework types such as strings and collections from
                // being walked.
                return type.Namespace.StartsWith("System");
            }
        }

        private bool IsPropertyAccessor(MethodInfo method)
        {
            // The match is on the name prefix, so any public method named like an accessor is
            // hidden too.
            return method.Name.StartsWith("set_") || method.Name.StartsWith("get_");
        }

        private bool IsEventAccessor(MethodInfo method)
        {
            return method.Name.StartsWith("add_") || method.Name.StartsWith("remove_");
        }

        private string ListParameters(MethodInfo method)
        {
            var s = new StringBuilder();
            // Only parameter names are written, separated by commas without spaces, e.g.
            // Move(x,y); a method with no parameters gives ().
            s.Append("(");
            ParameterInfo[] parameterInfos = method.GetParameters();
            if (parameterInfos.Length > 0)
            {
                s.Append(parameterInfos[0].Name);
                for (int i = 1; i < parameterInfos.Length; i++)
                {
                    s.Append(",");
                    s.Append(parameterInfos[i].Name);
                }
            }
            s.Append(")");
            return s.ToString();
        }

        private string GetGenericType(MethodInfo method)
        {
            if (method.IsGenericMethod)
            {
                return "<ObjectType>";
            }
            else
            {
                return String.Empty;
            }
        }

        private List<AutocompleteItem> GenerateMethodList(Type typeOfObject, string objectName, uint depth)
        {
            var methodList = new List<AutocompleteItem>();
            MethodInfo[] publicMethods = typeOfObject.GetMethods();
            for (int i = 0; i < publicMethods.Length; i++)
            {
                MethodInfo publicMethod = publicMethods[i];

                if (IsPropertyAccessor(publicMethod) || IsEventAccessor(publicMethod))
                {
                    continue;
                }

                string methodParametersList = ListParameters(publicMethod);
                string methodGenericType = (publicMethod.IsGenericMethod) ? "<ObjectType>" : String.Empty;
                // The path includes the parameter list, so nested entries read like
                // obj.Find(name).Count.
                string methodFullPath = String.Format("{0:S}.{1:S}{2:S}{3:S}", objectName,
                                          publicMethod.Name,
                                          methodGenericType,
                                          methodParametersList);

                methodList.Add(new MethodAutocompleteItem_Intellisense(methodFullPath));

                // Along with System types, generic return types and open type parameters are not
                // expanded.
                if (MaximumDepth > depth && 
                    !IsBuiltInType(publicMethod.ReturnType) && 
                    !publicMethod.ReturnType.IsGenericParameter &&
                    !publicMethod.ReturnType.IsGenericType)
                {
                    methodList.AddRange(GeneratePropertyList(publicMethod.ReturnType, methodFullPath, depth + 1));
                    methodList.AddRange(GenerateMethodList(publicMethod.ReturnType, methodFullPath, depth + 1));
                }
            }
            return methodList;
        }

        private List<AutocompleteItem> GeneratePropertyList(Type typeOfObject, string objectName, uint depth)
        {
            var propertyList = new List<AutocompleteItem>();
            PropertyInfo[] properties = typeOfObject.GetProperties();
            for (int i = 0; i < properties.Length; i++)
            {
                PropertyInfo publicProperty = properties[i];
                string objProppertyFullName = objectName + "." + publicProperty.Name;
                // The display text uses the type's full name, e.g. System.Int32 Count (read only).
                string objProppertyTypeAndName = publicProperty.PropertyType + " " + publicProperty.Name + GetAccessStr(publicProperty);

                propertyList.Add(new MethodAutocompleteItem_Intellisense(objProppertyFullName, objProppertyTypeAndName));

                // Unlike the method check, generic property types outside System are still
                // expanded.
                if (MaximumDepth > depth && !IsBuiltInType(publicProperty.PropertyType))
                {
                    propertyList.AddRange(GeneratePropertyList(publicProperty.PropertyType, objProppertyFullName, depth + 1));
                    propertyList.AddRange(GenerateMethodList(publicProperty.PropertyType, objProppertyFullName, depth + 1));
                }
            }
            return propertyList;
        }
    }
}
