/*
 * Wraps the kernel32 CreateFile, ReadFile, WriteFile, SetFilePointer and CloseHandle calls around
 * one handle, giving byte access to a file through unsafe pointers instead of a .NET stream. A
 * caller opens with OpenToRead or OpenToWrite, then uses Read, Write and Seek, which all act on
 * that handle, and ends with Close. Read and Write return the byte count transferred and return 0
 * both on failure and when nothing moved.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
namespace CybeNix.DataStorage
{
	public class NativeFileAccess
	{
		// types of moves
		public const uint FILE_BEGIN = 0;
		public const uint FILE_CURRENT  = 1;
		public const uint FILE_END = 2;

		// constants for CreateFile
		private const uint GENERIC_READ = 0x80000000;
		private const uint GENERIC_WRITE = 0x40000000;
		private const uint GENERIC_EXECUTE = 0x20000000;
		private const uint GENERIC_ALL = 0x10000000;
				
		private const uint FILE_SHARE_READ = 0x00000001;
		private const uint FILE_SHARE_WRITE = 0x00000002;
		private const uint FILE_SHARE_DELETE = 0x00000004;

		private const uint CREATE_NEW        =  1;
		private const uint CREATE_ALWAYS     =  2;
		private const uint OPEN_EXISTING     =  3;
		private const uint OPEN_ALWAYS       =  4;
		private const uint TRUNCATE_EXISTING =  5;

		private const uint FILE_ATTRIBUTE_READONLY      = 0x00000001;
		private const uint FILE_ATTRIBUTE_HIDDEN        = 0x00000002;
		private const uint FILE_ATTRIBUTE_SYSTEM        = 0x00000004;
		private const uint FILE_ATTRIBUTE_DIRECTORY     = 0x00000010;
		private const uint FILE_ATTRIBUTE_ARCHIVE       = 0x00000020;
		private const uint FILE_ATTRIBUTE_ENCRYPTED     = 0x00000040;
		private const uint FILE_ATTRIBUTE_NORMAL        = 0x00000080;
		private const uint FILE_ATTRIBUTE_TEMPORARY     = 0x00000100;

		private const uint FILE_FLAG_WRITE_THROUGH      = 0x80000000;
		private const uint FILE_FLAG_NO_BUFFERING       = 0x20000000;
		private const uint FILE_FLAG_RANDOM_ACCESS      = 0x10000000;
		private const uint FILE_FLAG_SEQUENTIAL_SCAN    = 0x08000000;
		private const uint FILE_FLAG_DELETE_ON_CLOSE    = 0x04000000;
		private const uint FILE_FLAG_OVERLAPPED         = 0x40000000;

		public const uint INVALID_HANDLE_VALUE = uint.MaxValue;

		public const uint INVALID_SET_FILE_POINTER = uint.MaxValue;

		/// <summary>
		/// The one handle every instance method uses; each Open call overwrites it, and it is
		/// IntPtr.Zero until an Open succeeds.
		/// </summary>
		private IntPtr _Handle;

		[DllImport("kernel32", SetLastError=true)]
		static extern IntPtr CreateFile(
			string FileName,
			uint DesiredAccess,
			uint ShareMode,
			uint SecurityAttributes,
			uint CreationDisposition,
			uint FlagsAndAttributes,
			int hTemplateFile
			);
		

		[DllImport("kernel32", SetLastError=true)]
		static extern unsafe bool ReadFile(
			IntPtr Handle,
			void* Buffer,
			int NBytesToRead,
			int* NBytesReadPtr,
			int Overlapped
			);

		[DllImport("kernel32", SetLastError=true)]
		static extern unsafe bool WriteFile(
			IntPtr Handle,
			void* Buffer,
			int NBytesToWrite,
			int* NBytesWrittenPtr,
			int Overlapped
			);

		[DllImport("kernel32.dll", SetLastError=true)]
		internal static extern uint SetFilePointer(
			IntPtr Src,
			int Dist,
			IntPtr DistHi,
			uint MoveMethod
			);

		[DllImport("kernel32", SetLastError=true)]
		static extern bool CloseHandle(
			IntPtr Handle
			);

		public bool OpenToWrite(string FileName)
		{
			// CREATE_NEW makes the open fail when the file already exists, so an existing file is
			// never overwritten; FILE_SHARE_WRITE lets other handles open it for writing
			// meanwhile.
			_Handle = CreateFile(FileName,GENERIC_WRITE,FILE_SHARE_WRITE,0,CREATE_NEW,0,0);
			// A failed CreateFile returns the handle value -1, and zero is rejected as well.
			if(_Handle != IntPtr.Zero && _Handle != new IntPtr(-1))
				return true;

			return false;
		}

		public unsafe int Write(byte* buffer, int index, int count)
		{
			int NBytesWritten = 0;
			// The pointer is advanced by index bytes, so buffer must hold at least index + count
			// bytes.
			if(WriteFile(_Handle,buffer+index,count,&NBytesWritten,0))
				return NBytesWritten;
			else
				return 0;
		}


		public bool OpenToRead(string FileName)
		{
			// OPEN_EXISTING fails when the file is missing, and FILE_SHARE_READ admits other
			// readers but no writers.
			_Handle = CreateFile(FileName,GENERIC_READ,FILE_SHARE_READ,0,OPEN_EXISTING,0,0);
			if(_Handle != IntPtr.Zero && _Handle != new IntPtr(-1))
				return true;
			
			return false;
		}

		public unsafe int Read(byte* buffer, int index, int count)
		{
			int NBytesRead = 0;
			// Near end of file fewer than count bytes may come back, and at end of file the result
			// is 0.
			if(ReadFile(_Handle,buffer+index,count,&NBytesRead,0))
				return NBytesRead;
			else
				return 0;
		}

		/// <summary>
		/// fMoveMethod takes FILE_BEGIN, FILE_CURRENT or FILE_END, and count may be negative to
		/// move backwards.
		/// </summary>
		public unsafe bool Seek(long count, uint fMoveMethod)
		{
			// The 64-bit distance is split into two halves: for count = 4294967312 the high half
			// is 1 and (int)count is 16; for count = -1 both halves are -1, which together still
			// mean -1.
			int distHigh = (int)(count >> 32);
			IntPtr IpHigh = new IntPtr(&distHigh);
			if(SetFilePointer(_Handle,(int)count,IpHigh,fMoveMethod)== INVALID_SET_FILE_POINTER)
				return false;
			return true;
		}

		public bool Close()
		{
			// _Handle keeps its value after closing, so an Open call is needed before further
			// reads or writes.
			return CloseHandle(_Handle);
		}

	}
} // end namespace
