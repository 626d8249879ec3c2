// A plain stand-in for Unity's netcode, not the netcode itself: there is no network here.
// A sent named message is put on a list that the host reads, and the host hands an incoming one
// to the handler registered for its name. That is the transport's part and no more.
using System;
using System.Collections.Generic;

namespace Unity.Netcode;

public enum NetworkDelivery { ReliableSequenced }

public class NetworkManager
{
    public const ulong ServerClientId = 0;

    public static NetworkManager Singleton;

    public bool IsServer;
    public ulong LocalClientId;
    public readonly List<ulong> ConnectedClientsIds = new List<ulong>();
    public CustomMessagingManager CustomMessagingManager { get; } = new CustomMessagingManager();
}

public class CustomMessagingManager
{
    public delegate void HandleNamedMessageDelegate(ulong senderClientId, FastBufferReader messagePayload);

    private readonly Dictionary<string, HandleNamedMessageDelegate> handlers =
        new Dictionary<string, HandleNamedMessageDelegate>();

    /// <summary>Every message sent, in order: its name, the client it goes to and its bytes.</summary>
    public readonly List<(string name, ulong client, byte[] bytes)> Sent = new List<(string, ulong, byte[])>();

    /// <summary>Registering a name again replaces its handler.</summary>
    public void RegisterNamedMessageHandler(string name, HandleNamedMessageDelegate callback) => handlers[name] = callback;

    public void SendNamedMessage(string messageName, ulong clientId, FastBufferWriter messageStream, NetworkDelivery networkDelivery)
    {
        Sent.Add((messageName, clientId, messageStream.ToArray()));
    }

    /// <summary>Hands a message that arrived from sender to the handler of its name; false
    /// where no handler is registered for it.</summary>
    public bool Receive(string name, ulong sender, params byte[] bytes)
    {
        if (!handlers.TryGetValue(name, out HandleNamedMessageDelegate handler)) return false;
        handler(sender, new FastBufferReader(bytes));
        return true;
    }
}

/// <summary>A buffer of a fixed size; writing past it throws.</summary>
public class FastBufferWriter : IDisposable
{
    private readonly byte[] buffer;
    private int length;

    public FastBufferWriter(int size, Unity.Collections.Allocator allocator) => buffer = new byte[size];

    public void WriteByteSafe(byte value)
    {
        if (length == buffer.Length) throw new OverflowException("Writing past the end of the buffer");
        buffer[length++] = value;
    }

    internal byte[] ToArray() => buffer[..length];

    public void Dispose() { }
}

/// <summary>Reads a message's bytes in order; reading past the end throws.</summary>
public class FastBufferReader
{
    private readonly byte[] bytes;
    private int position;

    internal FastBufferReader(byte[] bytes) => this.bytes = bytes;

    public void ReadByteSafe(out byte value)
    {
        if (position == bytes.Length) throw new OverflowException("Reading past the end of the buffer");
        value = bytes[position++];
    }
}
