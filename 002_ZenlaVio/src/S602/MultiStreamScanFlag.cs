/*
 * Packs per-scan options into one 32-bit word that marshals like a plain unsigned integer. Bits
 * 0–14 are single on/off flags, MaterialType takes bits 15–17 and ScanIR takes bit 18. Each getter
 * masks its field and divides by the field's lowest bit, and each setter multiplies and ORs.
 */
using System.Runtime.InteropServices;
using System;

namespace ZenlaVio.S602
{
   [StructLayout(LayoutKind.Sequential)]
   public struct MultiStreamScanFlag
   {
      #region Field

      /// <summary>
      /// The whole option word. The properties only read and add bits, so clearing any flag means
      /// assigning this field.
      /// </summary>
      public UInt32 bitvector1;

      #endregion Field

      #region Property

      public UInt32 SkipDefaultMap
      {
         get
         {
            return (bitvector1 & 0x01);
         }
         set
         {
            // Every setter ORs, so assigning 0 never clears a flag. A value of 2 here lands on the
            // EjectPaper bit.
            bitvector1 = ((value * 0x01) | bitvector1);
         }
      }

      public UInt32 EjectPaper
      {
         get
         {
            return ((bitvector1 & 0x02) / 0x02);
         }
         set
         {
            bitvector1 = ((value * 0x02) | bitvector1);
         }
      }

      /// <summary>
      /// EjectPaper and EjectAllPaper are separate bits and can both read 1 at once.
      /// </summary>
      public UInt32 EjectAllPaper
      {
         get
         {
            return ((bitvector1 & 0x04) / 0x04);
         }
         set
         {
            bitvector1 = ((value * 0x04) | bitvector1);
         }
      }

      public UInt32 ReturnModule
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

      public UInt32 ContinuousScan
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

      public UInt32 CheckCalibration
      {
         get
         {
            return ((bitvector1 & 0x20) / 0x20);
         }
         set
         {
            bitvector1 = ((value * 0x20) | bitvector1);
         }
      }

      public UInt32 ManualFeed
      {
         get
         {
            return ((bitvector1 & 0x40) / 0x40);
         }
         set
         {
            bitvector1 = ((value * 0x40) | bitvector1);
         }
      }

      public UInt32 Prefetch
      {
         get
         {
            return ((bitvector1 & 0x80) / 0x80);
         }
         set
         {
            bitvector1 = ((value * 0x80) | bitvector1);
         }
      }

      public UInt32 DelayPrefetch
      {
         get
         {
            return ((bitvector1 & 0x100) / 0x100);
         }
         set
         {
            bitvector1 = ((value * 0x100) | bitvector1);
         }
      }

      public UInt32 NotifyPaperOut
      {
         get
         {
            return ((bitvector1 & 0x200) / 0x200);
         }
         set
         {
            bitvector1 = ((value * 0x200) | bitvector1);
         }
      }

      public UInt32 EjectPaperDirection
      {
         get
         {
            // One bit, so only the two values 0 and 1 can be stored.
            return ((bitvector1 & 0x400) / 0x400);
         }
         set
         {
            bitvector1 = ((value * 0x400) | bitvector1);
         }
      }

      public UInt32 ScanCount
      {
         get
         {
            // Reads back only 0 or 1, because the field is a single bit.
            return ((bitvector1 & 0x800) / 0x800);
         }
         set
         {
            bitvector1 = ((value * 0x800) | bitvector1);
         }
      }

      public UInt32 EnhanceEdgeColor
      {
         get
         {
            return ((bitvector1 & 0x1000) / 0x1000);
         }
         set
         {
            bitvector1 = ((value * 0x1000) | bitvector1);
         }
      }

      public UInt32 MultiFeed
      {
         get
         {
            return ((bitvector1 & 0x2000) / 0x2000);
         }
         set
         {
            bitvector1 = ((value * 0x2000) | bitvector1);
         }
      }

      public UInt32 AdfOverScan
      {
         get
         {
            return ((bitvector1 & 0x4000) / 0x4000);
         }
         set
         {
            bitvector1 = ((value * 0x4000) | bitvector1);
         }
      }

      public UInt32 MaterialType
      {
         get
         {
            // Three-bit field holding values 0–7, so 0x18000 reads as 3.
            return ((bitvector1 & 0x38000) / 0x8000);
         }
         set
         {
            // A value of 8 or more spills upward: 8 × 0x8000 = 0x40000, which sets ScanIR.
            bitvector1 = ((value * 0x8000) | bitvector1);
         }
      }

      public UInt32 ScanIR
      {
         get
         {
            // This is the highest bit used, and bits from 0x80000 up are never read.
            return ((bitvector1 & 0x40000) / 0x40000);
         }
         set
         {
            bitvector1 = ((value * 0x40000) | bitvector1);
         }
      }

      #endregion Property
   }
} // namespace S602
