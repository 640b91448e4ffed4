/*
 * Turns a value into bytes and back using only its type, with Write and Read as mirrored
 * recursions. GetSerializer and GetDeserializer wrap them in closures that capture typeof(T) and
 * make a new stream on each call. Fields caches each type's field list under a lock. Both sides
 * walk the same type in the same order, so changing a serialized class's fields changes its byte
 * form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Google.Protobuf;

namespace GameCore.Tools.Serialization
{
    /// <summary>
    /// The byte form of the synced state values. Primitives, strings and enums are written in
    /// little-endian binary; a protobuf message as its length and bytes; a list as its count and
    /// items; any other class or struct as its public and private instance fields in declaration
    /// order (a class behind a null flag). A deserializer reads from an offset and reports where
    /// the next value starts.
    /// </summary>
    public static class ByteSerializer
    {
        /// <summary>
        /// newOffset is offset plus the bytes consumed, so several values can be read back to back
        /// from one buffer.
        /// </summary>
        public delegate object DeserializeMethod(byte[] data, out int newOffset, int offset = 0);

        public static Func<object, byte[]> GetSerializer<T>()
        {
            var type = typeof(T);
            // Example: an int 5 becomes the four bytes 05 00 00 00; strings use BinaryWriter's
            // length-prefixed UTF-8 form.
            return value =>
            {
                using (var stream = new MemoryStream())
                using (var writer = new BinaryWriter(stream, Encoding.UTF8))
                {
                    Write(writer, type, value);
                    writer.Flush();
                    return stream.ToArray();
                }
            };
        }

        public static DeserializeMethod GetDeserializer<T>()
        {
            var type = typeof(T);
            return (byte[] data, out int newOffset, int offset) =>
            {
                // The stream starts at offset, so its Position counts bytes read from there.
                // Reading an int at offset 4 gives Position 4 and newOffset 8.
                using (var stream = new MemoryStream(data, offset, data.Length - offset))
                using (var reader = new BinaryReader(stream, Encoding.UTF8))
                {
                    var result = Read(reader, type);
                    newOffset = offset + (int) stream.Position;
                    return result;
                }
            };
        }

        private static void Write(BinaryWriter writer, Type type, object value)
        {
            // Enums are written as their underlying integer, so a byte-backed enum takes one byte.
            if (type.IsEnum)
            {
                Write(writer, Enum.GetUnderlyingType(type), Convert.ChangeType(value, Enum.GetUnderlyingType(type)));
                return;
            }
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: writer.Write((bool) value); return;
                case TypeCode.Byte: writer.Write((byte) value); return;
                case TypeCode.SByte: writer.Write((sbyte) value); return;
                case TypeCode.Int16: writer.Write((short) value); return;
                case TypeCode.UInt16: writer.Write((ushort) value); return;
                case TypeCode.Int32: writer.Write((int) value); return;
                case TypeCode.UInt32: writer.Write((uint) value); return;
                case TypeCode.Int64: writer.Write((long) value); return;
                case TypeCode.UInt64: writer.Write((ulong) value); return;
                case TypeCode.Single: writer.Write((float) value); return;
                case TypeCode.Double: writer.Write((double) value); return;
                // The flag keeps null apart from empty: null is one false byte, while "" is true
                // followed by a zero length.
                case TypeCode.String:
                    writer.Write(value != null);
                    if (value != null) writer.Write((string) value);
                    return;
            }

            // Reference types, lists and messages included, get a presence flag; value types never
            // do, so a struct always writes all its fields.
            if (!type.IsValueType)
            {
                writer.Write(value != null);
                if (value == null) return;
            }

            // A message is written as an Int32 length followed by its protobuf bytes.
            if (typeof(IMessage).IsAssignableFrom(type))
            {
                var bytes = ((IMessage) value).ToByteArray();
                writer.Write(bytes.Length);
                writer.Write(bytes);
                return;
            }

            // Only List<T> itself takes this path; other collection types fall through to
            // field-by-field writing.
            var itemType = ListItemType(type);
            if (itemType != null)
            {
                var list = (IList) value;
                writer.Write(list.Count);
                foreach (var item in list) Write(writer, itemType, item);
                return;
            }

            foreach (var field in Fields(type))
                Write(writer, field.FieldType, field.GetValue(value));
        }

        private static object Read(BinaryReader reader, Type type)
        {
            if (type.IsEnum)
                return Enum.ToObject(type, Read(reader, Enum.GetUnderlyingType(type)));
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: return reader.ReadBoolean();
                case TypeCode.Byte: return reader.ReadByte();
                case TypeCode.SByte: return reader.ReadSByte();
                case TypeCode.Int16: return reader.ReadInt16();
                case TypeCode.UInt16: return reader.ReadUInt16();
                case TypeCode.Int32: return reader.ReadInt32();
                case TypeCode.UInt32: return reader.ReadUInt32();
                case TypeCode.Int64: return reader.ReadInt64();
                case TypeCode.UInt64: return reader.ReadUInt64();
                case TypeCode.Single: return reader.ReadSingle();
                case TypeCode.Double: return reader.ReadDouble();
                case TypeCode.String: return reader.ReadBoolean() ? reader.ReadString() : null;
            }

            // Strings already returned above with their own flag, so this flag is read once,
            // matching Write.
            if (!type.IsValueType && !reader.ReadBoolean()) return null;

            if (typeof(IMessage).IsAssignableFrom(type))
            {
                // The message type needs a public parameterless constructor; MergeFrom then fills
                // it from exactly the counted bytes.
                var message = (IMessage) Activator.CreateInstance(type);
                message.MergeFrom(reader.ReadBytes(reader.ReadInt32()));
                return message;
            }

            var itemType = ListItemType(type);
            if (itemType != null)
            {
                var count = reader.ReadInt32();
                var list = (IList) Activator.CreateInstance(type);
                for (var i = 0; i < count; i++) list.Add(Read(reader, itemType));
                return list;
            }

            // Non-public constructors are allowed. Fields are set after construction, so values
            // set by the constructor are overwritten. For a struct, SetValue changes the boxed
            // result that is returned.
            var result = Activator.CreateInstance(type, true);
            foreach (var field in Fields(type))
                field.SetValue(result, Read(reader, field.FieldType));
            return result;
        }

        private static Type ListItemType(Type type)
        {
            // Example: List<int> gives int, while int[] and non-generic types give null.
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
        }

        private static readonly Dictionary<Type, FieldInfo[]> FieldsByType = new Dictionary<Type, FieldInfo[]>();

        private static FieldInfo[] Fields(Type type)
        {
            // The lock covers both lookup and fill, so concurrent first calls for one type do not
            // change the dictionary at the same time.
            lock (FieldsByType)
            {
                FieldInfo[] fields;
                if (!FieldsByType.TryGetValue(type, out fields))
                {
                    var list = new List<FieldInfo>();
                    // Walks from the type up through its bases, stopping before object or
                    // ValueType. DeclaredOnly keeps each field to one level, so private base
                    // fields are included once. InsertRange(0) puts base fields first: for B : A,
                    // A's fields come before B's.
                    for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                    {
                        var own = new List<FieldInfo>();
                        foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        {
                            // Fields marked NonSerialized are skipped on both sides.
                            if (field.IsNotSerialized) continue;
                            own.Add(field);
                        }
                        list.InsertRange(0, own);
                    }
                    fields = list.ToArray();
                    FieldsByType[type] = fields;
                }
                return fields;
            }
        }
    }
}
