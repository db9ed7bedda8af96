/*
 * Packs dropout options into one 32-bit word: a three-bit option, two single-bit flags and a
 * three-bit RGB field. Each one is read and written through its mask.
 */
using System.Runtime.InteropServices;
using System;

namespace ZenlaVio.S602
{
   [StructLayout(LayoutKind.Sequential)]
   public struct DropoutUiFlag
   {
      #region Field

      public UInt32 bitvector1;


      #endregion Field

      #region Property

      public UInt32 dwOption
      {
         get
         {
            // Bits 0–2 hold 0–7.
            return (bitvector1 & 0x07);
         }
         set
         {
            bitvector1 = ((bitvector1 & ~0x07u) | ((value * 0x01) & 0x07));
         }
      }

      public UInt32 dwApply
      {
         get
         {
            return ((bitvector1 & 0x08) / 0x08);
         }
         set
         {
            bitvector1 = ((bitvector1 & ~0x08u) | ((value * 0x08) & 0x08));
         }
      }

      public UInt32 dwDIB
      {
         get
         {
            return ((bitvector1 & 0x10) / 0x10);
         }
         set
         {
            bitvector1 = ((bitvector1 & ~0x10u) | ((value * 0x10) & 0x10));
         }
      }

      public UInt32 dwEnableRGB
      {
         get
         {
            // Bits 5–7, so all bits set (0xE0 / 0x20) reads as 7.
            return ((bitvector1 & 0xE0) / 0x20);
         }
         set
         {
            bitvector1 = ((bitvector1 & ~0xE0u) | ((value * 0x20) & 0xE0));
         }
      }

      #endregion Property
   }
} // namespace S602
