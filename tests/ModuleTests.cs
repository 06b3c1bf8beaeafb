/*
 * Builds a small project of types, a value, a value set, an object and an object set, then checks
 * that the project resolves references and finds each definition by id. It also checks that the
 * project's encoded metadata decodes to a module entry that re-encodes to the same bytes. Loading
 * a compiled module is checked three ways: with no metadata file, with a file the loader refuses,
 * and with metadata supplied by an overridden readMetadata. The static Point, Shape and Obj types
 * are shared by every test, and building a project resolves the Point reference held inside the
 * shared Shape instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using ChoiceAlternatives;
using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.error;
using org.gartenix.asndt.renravex.type;
using org.gartenix.asndt.renravex.value;
using Xunit;

public class ModuleTests
{
    // Point ::= SEQUENCE { x INTEGER, y INTEGER OPTIONAL }
    static readonly SequenceType Point = new SequenceType(new Component("x", IntegerType.INTEGER), new Component("y", IntegerType.INTEGER, true));
    // Shape ::= CHOICE { circle INTEGER, square Point }
    static readonly ChoiceType Shape = new ChoiceType(new[] { new ChoiceAlternative("circle", IntegerType.INTEGER), new ChoiceAlternative("square", new ReferencedType(1, "Point")) });
    // Obj ::= SEQUENCE { id INTEGER, Type TYPE }, the objects of a class with a type field.
    static readonly SequenceType Obj = new SequenceType(new Component("id", IntegerType.INTEGER), new Component("Type", new ReferencedType(0, "AsnType", AsnType.TYPE)));

    /// <summary>
    /// Type ids 1 to 5 are added in order. In the value calls the first argument is the id of the
    /// value's type, and 10 to 13 are the ids the getters look up.
    /// </summary>
    static AsnProject Project()
    {
        AsnProject project = new AsnProject();
        project.addType(1, "Point", Point);
        project.addType(2, "Shape", Shape);
        project.addType(3, "Obj", Obj);
        // Corner is an alias, a bare reference to id 1 that the project resolves to the Point
        // added just before it.
        project.addType(4, "Corner", new ReferencedType(1, "Point"));
        project.addType(5, "Flag", BooleanType.BOOLEAN);
        // The null second component is the absent optional y.
        project.addValue(1, 10, Point, new CompositeValue(new object[] { new BigInteger(1), null }));
        project.addValueSet(2, 11, Shape, new List<object> { new ChoiceValue(0, new BigInteger(5)), new ChoiceValue(1, new CompositeValue(new object[] { new BigInteger(2), new BigInteger(3) })) });
        // The object's second component is a type, not a number, because Obj's Type field is a
        // type field.
        project.addObject(3, 12, Obj, new CompositeValue(new object[] { new BigInteger(1), IntegerType.INTEGER }));
        project.addObjectSet(3, 13, Obj, new List<object> {
            new CompositeValue(new object[] { new BigInteger(1), IntegerType.INTEGER }),
            new CompositeValue(new object[] { new BigInteger(2), BooleanType.BOOLEAN }) });
        return project;
    }

    [Fact]
    public void AProjectEncodesItsDefinitionsAndReadsThemBack()
    {
        AsnProject project = Project();
        byte[] metadata = project.encode();

        ReferencedType corner = (ReferencedType)project.getType(4);
        // Adding types resolves references by id. Both Corner's own reference and the one nested
        // in the static Shape end up pointing at the very same Point instance.
        Assert.Same(Point, corner.underlyingType);
        Assert.Same(Point, ((ReferencedType)Shape.GetRootAlternatives()[1].Type).underlyingType);
        // An unknown id gives null rather than an exception, and the same holds for every getter
        // below.
        Assert.Null(project.getType(99));

        // Stored values come back through the type's default converter as a CompositeValue holding
        // BigInteger components, with the absent y still null.
        CompositeValue value = (CompositeValue)project.getValue(10, Point.GetDefaultConverter());
        Assert.Equal(new object[] { new BigInteger(1), null }, value.values);
        List<object> shapes = project.getValueSet(11, Shape.GetDefaultConverter());
        Assert.Equal(new BigInteger(5), ((ChoiceValue)shapes[0]).value);
        Assert.Equal(new object[] { new BigInteger(2), new BigInteger(3) }, ((CompositeValue)((ChoiceValue)shapes[1]).value).values);
        CompositeValue obj = (CompositeValue)project.getObject(12, Obj.GetDefaultConverter());
        Assert.IsType<IntegerType>(obj.values[1]);
        List<object> objects = project.getObjectSet(13, Obj.GetDefaultConverter());
        Assert.Same(BooleanType.BOOLEAN, ((CompositeValue)objects[1]).values[1]);
        Assert.Null(project.getValue(99, Point.GetDefaultConverter()));
        Assert.Null(project.getValueSet(99, Shape.GetDefaultConverter()));
        Assert.Null(project.getObject(99, Obj.GetDefaultConverter()));
        Assert.Null(project.getObjectSet(99, Obj.GetDefaultConverter()));

        // Decoding needs only the metadata bytes, not the project that produced them.
        ModuleEntry module = AsnProject.decode(metadata);
        // Types keep the order in which they were added.
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, module.types.ConvertAll(t => t.id));
        // The alias decodes to the shared BOOLEAN, which keeps its own name.
        Assert.Same(BooleanType.BOOLEAN, module.types[4].type);
        Assert.Null(BooleanType.BOOLEAN.name);
        Assert.Equal("Shape", module.types[1].name);
        // Decoding builds a new Shape, so the two are compared by their description bytes rather
        // than by reference.
        Assert.Equal(AsnType.TYPE.Encode(Shape, AsnType.CONV), AsnType.TYPE.Encode(module.types[1].type, AsnType.CONV));
        Assert.Equal(1, ((ReferencedType)module.types[3].type).refId);
        // All four kinds of definition land in one values list, in vid order. The next line shows
        // the object is kept as the octets of its encoding under Obj's default converter.
        Assert.Equal(new[] { 10, 11, 12, 13 }, module.values.ConvertAll(v => v.vid));
        Assert.Equal(Obj.Encode(obj, Obj.GetDefaultConverter()), module.values[2].octets);
        // Re-encoding the decoded entry gives the metadata byte for byte, so decoding loses
        // nothing the encoder wrote.
        Assert.Equal(metadata, ModuleEntry.TYPE.Encode(module, ModuleEntry.CONVERTER));
    }

    public class MissingModule { }

    [Fact]
    public void LoadingACompiledModuleChecksItsLicenceFirst()
    {
        // With no metadata file the constructor throws, and the message names the file it looked
        // for: the type name plus ".meta".
        AsnRuntimeException missing = Assert.Throws<AsnRuntimeException>(() => new AsnProject(typeof(MissingModule)));
        Assert.Contains("MissingModule.meta", missing.Message);

        // Written to the working directory under the name derived from BadModule, so the
        // constructor finds it and then refuses it.
        File.WriteAllBytes("BadModule.meta", Bytes.Hex("04 02 01 02"));
        try
        {
            AsnRuntimeException refused = Assert.Throws<AsnRuntimeException>(() => new AsnProject(typeof(BadModule)));
            Assert.Contains("Can not load metadata", refused.Message);
        }
        finally
        {
            // Deleted in finally so that a failing assertion does not leave the file behind for
            // later runs.
            File.Delete("BadModule.meta");
        }

        // The parameterless constructor takes its bytes from readMetadata instead of a file. The
        // licence failure arrives wrapped: callers see AsnRuntimeException with
        // AsnLicenseException as its inner exception.
        AsnRuntimeException invalid = Assert.Throws<AsnRuntimeException>(() => new BadModule());
        Assert.Equal("Invalid module metadata.", invalid.Message);
        Assert.IsType<AsnLicenseException>(invalid.InnerException);
    }

    public class BadModule : AsnModule
    {
        /// <summary>
        /// Supplies metadata directly, so this path needs no file on disk.
        /// </summary>
        protected override byte[] readMetadata()
        {
            return new byte[32];
        }
    }

    [Fact]
    public void ModuleStorageReadsBackWhatItsSchemaEncodes()
    {
        ModuleStorage.ModuleData data = new ModuleStorage.ModuleData();
        data.Types.Add(new NamedValueModel.NamedValue(1, "Point", Point));
        data.Types.Add(new NamedValueModel.NamedValue(2, "Flag", BooleanType.BOOLEAN));
        data.Values.Add(new EncodedValueModel.EncodedValue(1, 10, Point, new CompositeValue(new object[] { new BigInteger(1), new BigInteger(2) })));
        // ModuleData is encoded with its own schema and converter, and DeserializeModuleData has
        // to read exactly that form back.
        byte[] bytes = ModuleStorage.ModuleData.Schema.Encode(data, ModuleStorage.ModuleData.Converter);

        ModuleStorage.ModuleData back = AsnModule.DeserializeModuleData(bytes);
        Assert.Equal("Point", back.Types[0].Name);
        // The Flag entry's type is BOOLEAN, whose own name is null, so the alias name given to the
        // entry does not appear on the type.
        Assert.Null(back.Types[1].Type.name);
        Assert.Equal(AsnType.TYPE.Encode(Point, AsnType.CONV), AsnType.TYPE.Encode(back.Types[0].Type, AsnType.CONV));
        // Number and Scale return the first two arguments given to EncodedValue, 1 and 10.
        Assert.Equal(new[] { 1, 10 }, new[] { back.Values[0].Number, back.Values[0].Scale });
        Assert.Equal(Point.Encode(new CompositeValue(new object[] { new BigInteger(1), new BigInteger(2) }), Point.GetDefaultConverter()), back.Values[0].EncodedBytes);
    }
}
