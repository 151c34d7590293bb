/*
 * Decodes zero-terminated native byte strings into .NET strings as UTF-8, because the class is
 * itself the UTF8Encoding handed to the string constructor. It also keeps a native buffer and a
 * managed byte array, both 256 bytes at first, which set_char replaces with larger ones.
 */
using System;
using System.Reflection;
using System.Text;

namespace BririVik {
	public class ASCIICodec:UTF8Encoding  {

		unsafe protected sbyte* p_char;
		protected int char_size;
		protected byte[] p_gc_byte;

		unsafe public ASCIICodec():base() {
			p_char = (sbyte*)Module.NewArray(256);
			p_gc_byte = new byte[256];
			char_size=256;
		}

		/// <summary>
		/// Decodes a zero-terminated native string; null gives null.
		/// </summary>
		unsafe public string ascii2unicode(sbyte* str) {
			if (str == null) return null;
			return new string(str, 0, (int)Module.strlen(str), this);
		}

		unsafe protected bool set_char(int sz) {
			// Sizes below char_size keep the current buffers. Otherwise both buffers are replaced
			// with sz+1 bytes, and their old contents are not kept.
			if (sz < char_size) return true;
			else {
				// delete /GC old
				Module.DeleteArray(p_char);
				p_gc_byte = null;
				// get new
				p_char = (sbyte*)Module.NewArray((uint)sz+1);
				p_gc_byte = new byte[sz+1];
				if (p_char != null && p_gc_byte != null) return true;
				else return false;
			}
		}
		
	}
}
