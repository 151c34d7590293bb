/*
 * Packs a small state and a set of flag bits into one 32-bit word: the low byte holds the state (0
 * to 255) and the upper 24 bits hold flags. Each setter masks its input so that one half never
 * overwrites the other.
 */
namespace BririVik
{
  /// <summary> State and flag word object.</summary>
  public class cState
  {
    public const uint STATE_BASE = 0x00000000;
    public const uint  FLAG_BASE = 0x00000100;
    public const uint MAX_STATE = 0x000000FF;
    public const uint  MAX_FLAG = 0xFFFFFFFF;

    protected uint _data;

    /// <summary> Constructor. </summary>
    public cState() {
      _data = 0;
    }

    public uint data {
      get { return _data; }
      set { _data = value;}
    }

    public void state( uint value) { _data &= 0xFFFFFF00; _data |= value & MAX_STATE; }
    public uint state() { return _data & MAX_STATE; }

    public void flag( int value) { _data = (_data & MAX_STATE) | ((uint) value & 0xFFFFFF00); }
    public uint flag(){ return _data & 0xFFFFFF00;}

    public bool IsFlagSet( uint flag) { return (_data & flag) != 0;}
    /// <summary>
    /// The low byte is masked off, so setFlag(0x105) sets only 0x100 and the state stays as it was.
    /// </summary>
    public void setFlag( uint flag) { _data |= flag & 0xFFFFFF00;}
    public void clearFlag( uint flag) { _data &= ~(flag & 0xFFFFFF00);}

  }
}
