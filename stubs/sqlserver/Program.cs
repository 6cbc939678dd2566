// Stand-in for Microsoft SQL Server: listens on 127.0.0.1 (port 1433 unless given), speaks the part of
// TDS 7.4 that Mono's SqlClient uses, and runs each statement on one in-memory SQLite database made from
// db/schema.sql at start. Usage: SqlServerStandIn <schema.sql> [port]
using System.Net;
using System.Net.Sockets;
using System.Text;

static class Program
{
	static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
	const int PacketSize = 4096;
	static Database db;

	static void Main(string[] args)
	{
		db = new Database(File.ReadAllText(args.Length > 0 ? args[0] : "db/schema.sql"));
		int port = args.Length > 1 ? int.Parse(args[1]) : 1433;
		var listener = new TcpListener(IPAddress.Loopback, port);
		listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
		listener.Start();
		Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port);
		while (true)
		{
			var client = listener.AcceptTcpClient();
			new Thread(() => Serve(client)) { IsBackground = true }.Start();
		}
	}

	static void Serve(TcpClient client)
	{
		using (client)
		{
			var stream = client.GetStream();
			try
			{
				while (true)
				{
					var (type, payload) = ReadMessage(stream);
					if (payload == null) return;
					byte[] answer = type switch
					{
						0x12 => PreLoginAnswer(),
						0x10 => LoginAnswer(),
						0x01 => Run(Batch(payload), new Dictionary<string, object>()),
						0x03 => RunRpc(payload),
						0x06 => Done(0x20, 0, 0),
						_ => Done(0, 0, 0),
					};
					Send(stream, answer);
				}
			}
			catch (IOException) { }
			catch (SocketException) { }
		}
	}

	static (byte, byte[]) ReadMessage(NetworkStream stream)
	{
		var body = new MemoryStream();
		byte type = 0;
		while (true)
		{
			var header = ReadExactly(stream, 8);
			if (header == null) return (0, null);
			type = header[0];
			int length = (header[2] << 8) | header[3];
			var data = ReadExactly(stream, length - 8);
			if (data == null) return (0, null);
			body.Write(data);
			if ((header[1] & 0x01) != 0) return (type, body.ToArray());
		}
	}

	static byte[] ReadExactly(NetworkStream stream, int count)
	{
		var buffer = new byte[count];
		int read = 0;
		while (read < count)
		{
			int n = stream.Read(buffer, read, count - read);
			if (n == 0) return null;
			read += n;
		}
		return buffer;
	}

	static void Send(NetworkStream stream, byte[] answer)
	{
		int offset = 0;
		do
		{
			int size = Math.Min(PacketSize - 8, answer.Length - offset);
			bool last = offset + size >= answer.Length;
			var packet = new byte[size + 8];
			packet[0] = 0x04;
			packet[1] = (byte)(last ? 0x01 : 0x00);
			packet[2] = (byte)((size + 8) >> 8);
			packet[3] = (byte)(size + 8);
			packet[6] = 1;
			Array.Copy(answer, offset, packet, 8, size);
			stream.Write(packet);
			offset += size;
		} while (offset < answer.Length);
	}

	static byte[] PreLoginAnswer()
	{
		return new byte[] { 0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF, 0x0F, 0x00, 0x07, 0xD0, 0, 0, 0x02 };
	}

	/// <summary>
	/// Any login gets a success answer without the user name or password being looked at, unlike
	/// SQL Server, which checks them.
	/// </summary>
	static byte[] LoginAnswer()
	{
		var w = new Writer();
		w.Byte(0xE3); w.UShort(8); w.Byte(7); w.Byte(5); w.Bytes(Collation); w.Byte(0);
		string program = "Microsoft SQL Server";
		w.Byte(0xAD); w.UShort(1 + 4 + 1 + program.Length * 2 + 4);
		w.Byte(1); w.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 }); w.BVarChar(program); w.Bytes(new byte[] { 15, 0, 0x07, 0xD0 });
		w.Bytes(Done(0, 0, 0));
		return w.ToArray();
	}

	static string Batch(byte[] payload)
	{
		int skip = BitConverter.ToInt32(payload, 0);
		return Encoding.Unicode.GetString(payload, skip, payload.Length - skip);
	}

	static byte[] RunRpc(byte[] payload)
	{
		var r = new Reader(payload, BitConverter.ToInt32(payload, 0));
		var values = new List<(string, object)>();
		try
		{
			// The procedure name or id is skipped. Every RPC is run as sp_executesql would run it:
			// the first parameter is the statement, the second is dropped, and the rest are bound
			// by name. SQL Server would call the procedure that was named.
			int name = r.UShort();
			r.Skip(name == 0xFFFF ? 2 : name * 2);
			r.UShort();
			while (!r.End)
			{
				string parameter = r.BVarChar();
				r.Byte();
				values.Add((parameter, r.Value()));
			}
		}
		catch (Exception e)
		{
			return Run(null, null, e.Message);
		}
		var parameters = new Dictionary<string, object>();
		for (int i = 2; i < values.Count; i++) parameters[values[i].Item1] = values[i].Item2;
		return Run((string)values[0].Item2, parameters);
	}

	static byte[] Run(string sql, Dictionary<string, object> parameters, string error = null)
	{
		var w = new Writer();
		var results = error == null ? db.Execute(sql, parameters, out error) : new List<Result>();
		for (int i = 0; i < results.Count; i++)
		{
			var result = results[i];
			bool last = i == results.Count - 1 && error == null;
			if (result.Columns != null)
			{
				WriteResult(w, result);
				w.Bytes(Done((ushort)(0x10 | (last ? 0 : 1)), 0xC1, result.Rows.Count));
			}
			else if (result.Command != 0)
				w.Bytes(Done((ushort)(0x10 | (last ? 0 : 1)), result.Command, result.Affected));
			else
				w.Bytes(Done((ushort)(last ? 0 : 1), 0, 0));
		}
		if (error != null)
		{
			w.Byte(0xAA);
			string server = "standin";
			w.UShort(4 + 1 + 1 + 2 + error.Length * 2 + 1 + server.Length * 2 + 1 + 4);
			// Every failure is reported with the same fixed number, state, class and server name,
			// not the error number SQL Server would give for that failure.
			w.Int(50000); w.Byte(1); w.Byte(16);
			w.UShort(error.Length); w.Bytes(Encoding.Unicode.GetBytes(error));
			w.BVarChar(server); w.Byte(0); w.Int(1);
			w.Bytes(Done(0x02, 0, 0));
		}
		else if (results.Count == 0)
			w.Bytes(Done(0, 0, 0));
		return w.ToArray();
	}

	static void WriteResult(Writer w, Result result)
	{
		w.Byte(0x81); w.UShort(result.Columns.Count);
		foreach (var column in result.Columns)
		{
			w.Int(0); w.UShort(0x0001);
			switch (column.Type)
			{
				case ColumnType.Int: w.Byte(0x26); w.Byte(4); break;
				case ColumnType.BigInt: w.Byte(0x26); w.Byte(8); break;
				case ColumnType.Bit: w.Byte(0x68); w.Byte(1); break;
				case ColumnType.Float: w.Byte(0x6D); w.Byte(8); break;
				case ColumnType.DateTime: w.Byte(0x6F); w.Byte(8); break;
				case ColumnType.Text: w.Byte(0xE7); w.UShort(8000); w.Bytes(Collation); break;
				default: w.Byte(0xE7); w.UShort(0xFFFF); w.Bytes(Collation); break;
			}
			w.BVarChar(column.Name);
		}
		foreach (var row in result.Rows)
		{
			w.Byte(0xD1);
			for (int i = 0; i < row.Length; i++)
			{
				object v = row[i];
				switch (result.Columns[i].Type)
				{
					case ColumnType.Int: if (v == null) w.Byte(0); else { w.Byte(4); w.Int((int)Convert.ToInt64(v)); } break;
					case ColumnType.BigInt: if (v == null) w.Byte(0); else { w.Byte(8); w.Long(Convert.ToInt64(v)); } break;
					case ColumnType.Bit: if (v == null) w.Byte(0); else { w.Byte(1); w.Byte((byte)(Convert.ToInt64(v) != 0 ? 1 : 0)); } break;
					case ColumnType.Float: if (v == null) w.Byte(0); else { w.Byte(8); w.Bytes(BitConverter.GetBytes(Convert.ToDouble(v))); } break;
					case ColumnType.DateTime:
						if (v is not DateTime d) w.Byte(0);
						else
						{
							w.Byte(8);
							w.Int((d.Date - new DateTime(1900, 1, 1)).Days);
							w.Int((int)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3));
						}
						break;
					case ColumnType.Text:
						if (v == null) w.UShort(0xFFFF);
						else { var b = Encoding.Unicode.GetBytes(Convert.ToString(v)); w.UShort(b.Length); w.Bytes(b); }
						break;
					default:
						if (v == null) w.Long(-1);
						else
						{
							var b = Encoding.Unicode.GetBytes(Convert.ToString(v));
							w.Long(b.Length);
							if (b.Length > 0) { w.Int(b.Length); w.Bytes(b); }
							w.Int(0);
						}
						break;
				}
			}
		}
	}

	static byte[] Done(ushort status, ushort command, long rows)
	{
		var w = new Writer();
		w.Byte(0xFD); w.UShort(status); w.UShort(command); w.Long(rows);
		return w.ToArray();
	}

	class Writer
	{
		readonly MemoryStream s = new MemoryStream();
		public void Byte(byte b) => s.WriteByte(b);
		public void Bytes(byte[] b) => s.Write(b);
		public void UShort(int v) => Bytes(BitConverter.GetBytes((ushort)v));
		public void Int(int v) => Bytes(BitConverter.GetBytes(v));
		public void Long(long v) => Bytes(BitConverter.GetBytes(v));
		public void BVarChar(string v) { Byte((byte)v.Length); Bytes(Encoding.Unicode.GetBytes(v)); }
		public byte[] ToArray() => s.ToArray();
	}

	class Reader
	{
		readonly byte[] b;
		public int Pos;
		public Reader(byte[] bytes, int pos) { b = bytes; Pos = pos; }
		public bool End => Pos >= b.Length;
		public byte Byte() => b[Pos++];
		public ushort UShort() { Pos += 2; return BitConverter.ToUInt16(b, Pos - 2); }
		public int Int() { Pos += 4; return BitConverter.ToInt32(b, Pos - 4); }
		public long Long() { Pos += 8; return BitConverter.ToInt64(b, Pos - 8); }
		public void Skip(int n) => Pos += n;
		public string Unicode(int bytes) { Pos += bytes; return Encoding.Unicode.GetString(b, Pos - bytes, bytes); }
		public string BVarChar() => Unicode(Byte() * 2);

		// A parameter's TYPE_INFO and value: the types that SqlClient sends for strings and integers.
		public object Value()
		{
			byte type = Byte();
			switch (type)
			{
				case 0xE7:
					int max = UShort(); Skip(5);
					if (max != 0xFFFF)
					{
						int length = UShort();
						return length == 0xFFFF ? null : Unicode(length);
					}
					if (Long() == -1) return null;
					var text = new StringBuilder();
					for (int chunk = Int(); chunk != 0; chunk = Int()) text.Append(Unicode(chunk));
					return text.ToString();
				case 0x63:
					Int(); Skip(5);
					int size = Int();
					return size == -1 ? null : Unicode(size);
				case 0x26:
					Byte();
					switch (Byte())
					{
						case 0: return null;
						case 1: return (long)Byte();
						case 2: return (long)(short)UShort();
						case 4: return (long)Int();
						default: return Long();
					}
				default:
					// Parameter types other than the string and integer ones read above, such as
					// datetime, bit or float, end in an error reply here. SQL Server accepts them.
					throw new NotSupportedException("parameter type 0x" + type.ToString("X2"));
			}
		}
	}
}
