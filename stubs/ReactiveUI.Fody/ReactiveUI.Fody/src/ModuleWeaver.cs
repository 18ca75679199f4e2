// Stand-in for the ReactiveUI.Fody weaver: rewrites the setter of each auto-property marked [Reactive] to
//     this.RaiseAndSetIfChanged(ref <Property>k__BackingField, value, "Property");
// so that PropertyChanging/PropertyChanged are raised only when the value changes.
using System.Collections.Generic;
using System.Linq;
using Fody;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Rocks;

public class ModuleWeaver : BaseModuleWeaver
{
    private const string ReactiveAttribute = "ReactiveUI.Fody.Helpers.ReactiveAttribute";

    /// <summary>
    /// Only [Reactive] setters are rewritten here, while the ReactiveUI.Fody weaver also rewrites
    /// the getters of [ObservableAsProperty] properties to read their helper, which this stub
    /// leaves untouched.
    /// </summary>
    public override void Execute()
    {
        var raiseAndSetIfChanged = FindRaiseAndSetIfChanged();
        foreach (var type in ModuleDefinition.GetTypes())
        {
            foreach (var property in type.Properties.Where(p => p.CustomAttributes.Any(a => a.AttributeType.FullName == ReactiveAttribute)))
            {
                var field = type.Fields.FirstOrDefault(f => f.Name == $"<{property.Name}>k__BackingField");
                if (field == null || property.SetMethod == null)
                {
                    throw new WeavingException($"{type.FullName}.{property.Name}: [Reactive] needs an auto-property with a setter");
                }
                RewriteSetter(type, property, field, raiseAndSetIfChanged);
                WriteDebug($"[Reactive] {type.FullName}.{property.Name}");
            }
        }
    }

    private MethodReference FindRaiseAndSetIfChanged()
    {
        var reactiveUi = ModuleDefinition.AssemblyReferences.First(r => r.Name == "ReactiveUI");
        var extensions = ModuleDefinition.AssemblyResolver.Resolve(reactiveUi).MainModule.GetType("ReactiveUI.IReactiveObjectExtensions");
        var method = extensions.Methods.Single(m => m.Name == "RaiseAndSetIfChanged" && m.Parameters.Count == 4);
        return ModuleDefinition.ImportReference(method);
    }

    private void RewriteSetter(TypeDefinition type, PropertyDefinition property, FieldDefinition field, MethodReference raiseAndSetIfChanged)
    {
        var self = type.HasGenericParameters ? (TypeReference) type.MakeGenericInstanceType(type.GenericParameters.ToArray()) : type;
        var fieldReference = type.HasGenericParameters
            ? new FieldReference(field.Name, field.FieldType, self)
            : (FieldReference) field;

        var call = new GenericInstanceMethod(raiseAndSetIfChanged);
        call.GenericArguments.Add(self);
        call.GenericArguments.Add(property.PropertyType);

        var body = property.SetMethod.Body;
        body.Instructions.Clear();
        body.ExceptionHandlers.Clear();
        body.Variables.Clear();
        var il = body.GetILProcessor();
        il.Emit(OpCodes.Ldarg_0);
        il.Emit(OpCodes.Ldarg_0);
        il.Emit(OpCodes.Ldflda, fieldReference);
        il.Emit(OpCodes.Ldarg_1);
        il.Emit(OpCodes.Ldstr, property.Name);
        il.Emit(OpCodes.Call, call);
        il.Emit(OpCodes.Pop);
        il.Emit(OpCodes.Ret);
    }

    public override IEnumerable<string> GetAssembliesForScanning()
    {
        yield return "netstandard";
        yield return "mscorlib";
        yield return "ReactiveUI";
    }

    public override bool ShouldCleanReference => false;
}
