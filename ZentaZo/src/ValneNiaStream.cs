/*
 * Adapts a ValneNia device to the Stream interface as a forward-only byte channel. Read and Write
 * pass through FileApi.ReadFile and FileApi.WriteFile on the device's DeviceHandle, while length,
 * position and seeking throw NotSupportedException. Reading and writing are allowed only while the
 * device reports IsOpen, and a failed call throws with the GetLastError code.
 */
using System;
using System.IO;

namespace ZentaZo
{
	/// <summary>
	/// Implements a System.IO.Stream for a Serial port device.
	/// </summary>
	public class ValneNiaStream : Stream
	{
		/// <summary>
		/// The stream never opens or closes this device; each call only reads its IsOpen flag and
		/// handle.
		/// </summary>
		private readonly ValneNia m_device;

		/// <summary>
		/// Give a device, create a stream with which to read and write to it.
		/// </summary>
		public ValneNiaStream(ValneNia device)
		{
			m_device = device;
		}

		public override bool CanRead
		{
			get
			{
				// Read on every access, so this turns false as soon as the device closes.
				return m_device.IsOpen;
			}
		}

		public override bool CanSeek
		{
			get
			{
				return false;
			}
		}

		public override bool CanWrite
		{
			get
			{
				return m_device.IsOpen;
			}
		}

		public override long Length
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		public override long Position
		{
			get
			{
				throw new NotSupportedException();
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		public override void Flush()
		{
			// Write hands each buffer straight to WriteFile, so nothing is held here to flush.
			// Wrappers such as StreamWriter flush this stream when they flush or are disposed.
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new NotSupportedException();
		}

		public override void SetLength(long value)
		{
			throw new NotSupportedException();
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			if (!CanRead) throw new NotSupportedException();
			if (buffer == null) throw new ArgumentNullException("buffer");
			if (offset + count > buffer.Length) throw new ArgumentException(string.Format("Sum of offset ({0}) and count ({1}) is greater than buffer length ({2}).", offset, count, buffer.Length));
			if (offset < 0) throw new ArgumentOutOfRangeException(string.Format("Argument offset is negative ({0}).", offset));
			if (count < 0) throw new ArgumentOutOfRangeException(string.Format("Argument count is ngeative ({0}).", count));

			if (!m_device.IsOpen) throw new ObjectDisposedException(ToString());

			// Data lands in a temporary array because ReadFile is given a whole array from index
			// zero; the copy below moves it into buffer at offset, so offset 4 and count 8 fill
			// buffer[4..11].
			byte[] readBuffer = new byte[count];
			uint numBytesRead;
			if (!FileApi.ReadFile(m_device.DeviceHandle, readBuffer, (uint)readBuffer.Length, out numBytesRead, IntPtr.Zero))
			{
				int err = FileApi.GetLastError();
				throw new Exception(String.Format("Error {0} from ReadFile\n", err));
			}
			Array.Copy(readBuffer, 0, buffer, offset, count);

			// Returns the byte count ReadFile reported, which can be below count.
			return (int)numBytesRead;
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			if (!CanWrite) throw new NotSupportedException();
			if (buffer == null) throw new ArgumentNullException("buffer");
			if (offset + count > buffer.Length) throw new ArgumentException(string.Format("Sum of offset ({0}) and count ({1}) is greater than buffer length ({2}).", offset, count, buffer.Length));
			if (offset < 0) throw new ArgumentOutOfRangeException(string.Format("Argument offset is ngeative ({0}).", offset));
			if (count < 0) throw new ArgumentOutOfRangeException(string.Format("Argument count is ngeative ({0}).", count));

			if (!m_device.IsOpen) throw new ObjectDisposedException(ToString());

			// The requested slice is copied out because WriteFile is handed a whole array starting
			// at index zero.
			byte[] writeBuffer = new byte[count];
			Array.Copy(buffer, offset, writeBuffer, 0, count);
			uint numBytesWritten;
			if (!FileApi.WriteFile(m_device.DeviceHandle, writeBuffer, (uint)count, out numBytesWritten, IntPtr.Zero))
			{
				int err = FileApi.GetLastError();
				// A failed write raises IOException, whereas a failed read raises a plain
				// Exception.
				throw new IOException(string.Format("Error {0} from Write\n", err));
			}
		}
	}
}
