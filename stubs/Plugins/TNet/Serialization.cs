// Stand-in for TNet's TNet.Serialization: the binary read/write helpers that the commands and remote calls use.
using System;
using System.IO;
using UnityEngine;

namespace TNet
{
    /// <summary>
    /// WriteObject writes a one-byte type code and then the value; ReadObject reads it back as the
    /// same type. WriteInt writes values 0..254 as one byte and others as 255 and four bytes.
    /// </summary>
    public static class Serialization
    {
        private enum TypeCode : byte
        {
            Null,
            Bool,
            Byte,
            Int,
            Long,
            Float,
            Double,
            String,
            Vector3,
            IntArray,
            FloatArray,
            StringArray,
            ByteArray
        }

        public static void WriteInt(BinaryWriter writer, int value)
        {
            if (value >= 0 && value < 255)
            {
                writer.Write((byte)value);
            }
            else
            {
                writer.Write((byte)255);
                writer.Write(value);
            }
        }

        public static int ReadInt(BinaryReader reader)
        {
            byte value = reader.ReadByte();
            return value < 255 ? value : reader.ReadInt32();
        }

        public static void Write(BinaryWriter writer, Vector3 value)
        {
            writer.Write(value.x);
            writer.Write(value.y);
            writer.Write(value.z);
        }

        public static Vector3 ReadVector3(BinaryReader reader)
        {
            float x = reader.ReadSingle();
            float y = reader.ReadSingle();
            float z = reader.ReadSingle();
            return new Vector3(x, y, z);
        }

        /// <summary>
        /// Writes null, bool, byte, int, long, float, double, string, Vector3 and arrays of int, float,
        /// string and byte; other types throw NotSupportedException.
        /// </summary>
        public static void WriteObject(BinaryWriter writer, object obj)
        {
            if (obj == null)
            {
                writer.Write((byte)TypeCode.Null);
            }
            else if (obj is bool)
            {
                writer.Write((byte)TypeCode.Bool);
                writer.Write((bool)obj);
            }
            else if (obj is byte)
            {
                writer.Write((byte)TypeCode.Byte);
                writer.Write((byte)obj);
            }
            else if (obj is int)
            {
                writer.Write((byte)TypeCode.Int);
                writer.Write((int)obj);
            }
            else if (obj is long)
            {
                writer.Write((byte)TypeCode.Long);
                writer.Write((long)obj);
            }
            else if (obj is float)
            {
                writer.Write((byte)TypeCode.Float);
                writer.Write((float)obj);
            }
            else if (obj is double)
            {
                writer.Write((byte)TypeCode.Double);
                writer.Write((double)obj);
            }
            else if (obj is string)
            {
                writer.Write((byte)TypeCode.String);
                writer.Write((string)obj);
            }
            else if (obj is Vector3)
            {
                writer.Write((byte)TypeCode.Vector3);
                Write(writer, (Vector3)obj);
            }
            else if (obj is int[])
            {
                int[] array = (int[])obj;
                writer.Write((byte)TypeCode.IntArray);
                WriteInt(writer, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    writer.Write(array[i]);
                }
            }
            else if (obj is float[])
            {
                float[] array = (float[])obj;
                writer.Write((byte)TypeCode.FloatArray);
                WriteInt(writer, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    writer.Write(array[i]);
                }
            }
            else if (obj is string[])
            {
                string[] array = (string[])obj;
                writer.Write((byte)TypeCode.StringArray);
                WriteInt(writer, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    writer.Write(array[i]);
                }
            }
            else if (obj is byte[])
            {
                byte[] array = (byte[])obj;
                writer.Write((byte)TypeCode.ByteArray);
                WriteInt(writer, array.Length);
                writer.Write(array);
            }
            else
            {
                // Any other type throws here. TNet's serializer also writes further types, such as
                // Vector2, Quaternion and Color.
                throw new NotSupportedException("TNet.Serialization cannot write " + obj.GetType());
            }
        }

        public static object ReadObject(BinaryReader reader)
        {
            TypeCode code = (TypeCode)reader.ReadByte();
            switch (code)
            {
                case TypeCode.Null:
                    return null;
                case TypeCode.Bool:
                    return reader.ReadBoolean();
                case TypeCode.Byte:
                    return reader.ReadByte();
                case TypeCode.Int:
                    return reader.ReadInt32();
                case TypeCode.Long:
                    return reader.ReadInt64();
                case TypeCode.Float:
                    return reader.ReadSingle();
                case TypeCode.Double:
                    return reader.ReadDouble();
                case TypeCode.String:
                    return reader.ReadString();
                case TypeCode.Vector3:
                    return ReadVector3(reader);
                case TypeCode.IntArray:
                {
                    int[] array = new int[ReadInt(reader)];
                    for (int i = 0; i < array.Length; i++)
                    {
                        array[i] = reader.ReadInt32();
                    }
                    return array;
                }
                case TypeCode.FloatArray:
                {
                    float[] array = new float[ReadInt(reader)];
                    for (int i = 0; i < array.Length; i++)
                    {
                        array[i] = reader.ReadSingle();
                    }
                    return array;
                }
                case TypeCode.StringArray:
                {
                    string[] array = new string[ReadInt(reader)];
                    for (int i = 0; i < array.Length; i++)
                    {
                        array[i] = reader.ReadString();
                    }
                    return array;
                }
                case TypeCode.ByteArray:
                    return reader.ReadBytes(ReadInt(reader));
                default:
                    throw new InvalidDataException("TNet.Serialization: unknown type code " + (byte)code);
            }
        }

        public static T ReadObject<T>(BinaryReader reader)
        {
            return (T)ReadObject(reader);
        }
    }
}
