/*
 * Packs dropout options into one 32-bit word: a three-bit option, two single-bit flags and a
 * three-bit RGB field. Each one is read by masking and written by ORing.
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
            // Bits 0–2 hold 0–7. The setter multiplies by 1, so a value of 8 sets dwApply.
            return (bitvector1 & 0x07);
         }
         set
         {
            bitvector1 = ((value * 0x01) | bitvector1);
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
            bitvector1 = ((value * 0x08) | bitvector1);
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
            bitvector1 = ((value * 0x10) | bitvector1);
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
            bitvector1 = ((value * 0x20) | bitvector1);
         }
      }

      #endregion Property
   }
} // namespace S602
