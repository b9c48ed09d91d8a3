/*
 * Contracts for the form builder's model: an object (IFormObject) sits at a Position on a Form and
 * has an ObjectType, and a field (IFormField) belongs to one FormObject and has its own Position
 * and Key. Typed Properties bags attach through the generic interfaces, and objects split into
 * static, single-field and multiple-field kinds.
 */
namespace ZalmeTra.App.Models {
    public interface IFormField {
        int Id { get; set; }
        FormObjectBase FormObject { get; set; }
        string FieldType { get; set; }
        string Key { get; set; }
        string Name { get; set; }
        int Position { get; set; }
        IFormField Clone();
    }

    public interface IFormObject {
        int Id { get; set; }
        Form Form { get; set; }
        string ObjectType { get; set; }
        string Name { get; set; }
        int Position { get; set; }
        IFormObject Clone();
    }

    public interface IFormObject<PropertiesType> : IFormObject {
        PropertiesType Properties { get; set; }
    }

    public interface IFormFieldProperties {
    }

    public interface IFormObjectProperties {
    }

    public interface IStaticFormObject<PropertiesType> : IFormObject<PropertiesType> {
    }

    public interface ISingleFieldFormObject : IFormObject {
    }

    public interface IMultipleFieldFormObject : IFormObject {
    }

    /// <summary>
    /// The generic single- and multiple-field contracts are internal to the assembly, while their
    /// non-generic bases are public.
    /// </summary>
    interface IMultipleFieldFormObject<FieldType, PropertiesType> : IMultipleFieldFormObject, IFormObject<PropertiesType> {
        System.Collections.Generic.IList<FieldType> Fields { get; set; }
    }

    interface ISingleFieldFormObject<FieldType, PropertiesType> : ISingleFieldFormObject, IFormObject<PropertiesType> {
        FieldType Field { get; set; }
    }
}
