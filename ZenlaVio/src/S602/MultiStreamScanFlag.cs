/*
 * Packs per-scan options into one 32-bit word that marshals like a plain unsigned integer. Bits
 * 0–14 are single on/off flags, MaterialType takes bits 15–17 and ScanIR takes bit 18. Each getter
 * masks its field and divides by the field's lowest bit, and each setter multiplies and replaces
 * the field.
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
      /// The whole option word.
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
            bitvector1 = ((bitvector1 & ~0x01u) | ((value * 0x01) & 0x01));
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
            bitvector1 = ((bitvector1 & ~0x02u) | ((value * 0x02) & 0x02));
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
            bitvector1 = ((bitvector1 & ~0x04u) | ((value * 0x04) & 0x04));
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
            bitvector1 = ((bitvector1 & ~0x08u) | ((value * 0x08) & 0x08));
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
            bitvector1 = ((bitvector1 & ~0x10u) | ((value * 0x10) & 0x10));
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
            bitvector1 = ((bitvector1 & ~0x20u) | ((value * 0x20) & 0x20));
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
            bitvector1 = ((bitvector1 & ~0x40u) | ((value * 0x40) & 0x40));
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
            bitvector1 = ((bitvector1 & ~0x80u) | ((value * 0x80) & 0x80));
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
            bitvector1 = ((bitvector1 & ~0x100u) | ((value * 0x100) & 0x100));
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
            bitvector1 = ((bitvector1 & ~0x200u) | ((value * 0x200) & 0x200));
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
            bitvector1 = ((bitvector1 & ~0x400u) | ((value * 0x400) & 0x400));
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
            bitvector1 = ((bitvector1 & ~0x800u) | ((value * 0x800) & 0x800));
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
            bitvector1 = ((bitvector1 & ~0x1000u) | ((value * 0x1000) & 0x1000));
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
            bitvector1 = ((bitvector1 & ~0x2000u) | ((value * 0x2000) & 0x2000));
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
            bitvector1 = ((bitvector1 & ~0x4000u) | ((value * 0x4000) & 0x4000));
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
            bitvector1 = ((bitvector1 & ~0x38000u) | ((value * 0x8000) & 0x38000));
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
            bitvector1 = ((bitvector1 & ~0x40000u) | ((value * 0x40000) & 0x40000));
         }
      }

      #endregion Property
   }
} // namespace S602
