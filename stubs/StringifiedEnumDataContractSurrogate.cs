// Stand-in for the shared serialization library's surrogate that puts enums on the wire as strings.
using System;
using System.CodeDom;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Runtime.Serialization;

namespace Atlas.Service.Contracts.Serialization
{
    public class StringifiedEnumDataContractSurrogate : IDataContractSurrogate
    {
        private readonly bool _ignoreCase;

        public StringifiedEnumDataContractSurrogate(bool ignoreCase)
        {
            _ignoreCase = ignoreCase;
        }

        public Type GetDataContractType(Type type)
        {
            return type.IsEnum ? typeof(string) : type;
        }

        public object GetObjectToSerialize(object obj, Type targetType)
        {
            return obj is Enum ? obj.ToString() : obj;
        }

        public object GetDeserializedObject(object obj, Type targetType)
        {
            var text = obj as string;
            return targetType.IsEnum && text != null ? Enum.Parse(targetType, text, _ignoreCase) : obj;
        }

        public object GetCustomDataToExport(MemberInfo memberInfo, Type dataContractType)
        {
            return null;
        }

        public object GetCustomDataToExport(Type clrType, Type dataContractType)
        {
            return null;
        }

        public void GetKnownCustomDataTypes(Collection<Type> customDataTypes)
        {
        }

        public Type GetReferencedTypeOnImport(string typeName, string typeNamespace, object customData)
        {
            return null;
        }

        public CodeTypeDeclaration ProcessImportedType(CodeTypeDeclaration typeDeclaration, CodeCompileUnit compileUnit)
        {
            return typeDeclaration;
        }
    }
}
