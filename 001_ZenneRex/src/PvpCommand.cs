/// <summary>
/// The base class of all commands.
/// Command types are found by reflection and numbered automatically,
/// so adding or removing a command type needs no change to an enum.
/// </summary>

using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

/// <summary>
/// Wire layout of a command is its ushort TypeId followed by whatever CmdSerialize writes.
/// </summary>
public abstract class PvpCommand
{
    /// <summary>
    /// the sender of the command
    /// </summary>
    public int sender;

    // TypeId of this command object, used by serialization system.
    public ushort TypeId
    {
        get
        {
            return GetCommandId(this.GetType());
        }
    }

    public override string ToString()
    {
        return GetType().ToString() + " sender:" + sender;
    }

    /// <summary>
    /// Serialize the command
    /// </summary>
    public static void Serialize(BinaryWriter writer, PvpCommand command)
    {
        // Write id of command type
        writer.Write(command.TypeId);

        // Serialize command content
        command.CmdSerialize(writer);
    }

    public static PvpCommand Deserialize(BinaryReader reader)
    {
        // read the command Id
        ushort commandId = reader.ReadUInt16();

        // Get the command type with commandId
        Type type = GetCommandType(commandId);
        if (type != null)
        {
            // initialize with default constructor
            PvpCommand command = (PvpCommand)Activator.CreateInstance(type);

            // deserialize the command contents
            command.CmdDeserialize(reader);
            return command;

        }
        // An unknown id gives null, and that command's content bytes are left unread in the
        // stream.
        return null;
    }

    public abstract void CmdSerialize(BinaryWriter writer);

    public abstract void CmdDeserialize(BinaryReader reader);

    public abstract void Execute ();

    protected PvpCommand()
    {
    }

    /**
     * Commandtype stuff
     * */
    private static Dictionary<ushort, Type> _commandId2Type = new Dictionary<ushort, Type>();
    private static Dictionary<Type, ushort> _commandType2Id = new Dictionary<Type, ushort>();
    private static bool _commandTypeInited = false;

    // Find command types in all loaded assemblies.
    private static void FindCommandTypes()
    {
        // The table is built once, on the first id or type lookup, from the assemblies loaded at
        // that moment.
        Assembly[] As = AppDomain.CurrentDomain.GetAssemblies();

        // Collect command class typeinfo
        List<Type> types = new List<Type>();
        foreach (Assembly a in As)
        {
            Type[] ts = a.GetTypes();
            foreach (Type t in ts)
            {
                if (typeof(PvpCommand).IsAssignableFrom(t) && !t.IsAbstract)
                {
                    types.Add(t);
                }
            }
        }

        // Sort command type by name
        Comparison<Type> byName = ((x, y) =>
        {
            int c = String.CompareOrdinal(x.Name, y.Name);
            return c != 0 ? c : String.CompareOrdinal(x.FullName, y.FullName);
        });
        // Sorting by short Name makes ids independent of assembly load order; two types sharing a
        // Name are ordered by FullName.
        types.Sort(byName);

        // Map between type ids and types
        ushort m_CurrentID = 300;
        foreach (Type t in types)
        {
            _commandId2Type.Add(m_CurrentID, t);
            _commandType2Id.Add(t, m_CurrentID);
            m_CurrentID++;
        }
    }
    
    // Get command id of specified command type.
    private static ushort GetCommandId(Type type)
    {
        if (!_commandTypeInited)
        {
            FindCommandTypes();
            _commandTypeInited = true;
        }

        // Id 0 means the type was not found; numbering starts at 300, so 0 is never assigned.
        ushort msgID = 0;
        _commandType2Id.TryGetValue(type, out msgID);
        return msgID;
    }

    // Get command type of specified command id.
    private static Type GetCommandType(ushort id)
    {
        if (!_commandTypeInited)
        {
            FindCommandTypes();
            _commandTypeInited = true;
        }

        Type type = null;
        _commandId2Type.TryGetValue(id, out type);
        return type;
    }
}
