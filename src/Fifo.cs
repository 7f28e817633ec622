/*
 * Byte ring buffer where writes advance wPointer and reads advance rPointer, both wrapping at
 * FIFOSize, and Difference_w_r_pointer counts the bytes between them.
 */
using System;

namespace eConnect
{
    public class Fifo
    {
        public byte[] data;
        public int FIFOSize;
        public int rPointer;
        public int wPointer;

        public void writeBytes(byte[] DataIn, int Size)
        {
            int size1;
            int size2;
            // An exact fit goes to the else branch, with size2 0 and wPointer wrapping to 0. E.g.
            // FIFOSize 8, wPointer 6, Size 4 puts 2 bytes at the end and 2 at the start, leaving
            // wPointer 2.
            if (wPointer + Size < FIFOSize)
            {
                Array.Copy(DataIn, 0, data, wPointer, Size);
                wPointer += Size;
            }
            else
            {
                size1 = FIFOSize - wPointer;
                size2 = Size - size1;
                Array.Copy(DataIn, 0, data, wPointer, size1);
                wPointer = 0;
                Array.Copy(DataIn, size1, data, wPointer, size2);
                wPointer = size2;
            }
        }

        public byte readByte()
        {
            byte buf = data[rPointer];
            if (rPointer < FIFOSize - 1) rPointer++;
            else rPointer = 0;
            return buf;
        }

        public int Difference_w_r_pointer()
        {
            // Equal pointers count as 0, so writing exactly FIFOSize unread bytes looks empty.
            // E.g. FIFOSize 8, rPointer 6, wPointer 2 gives 4.
            if (wPointer >= rPointer) return wPointer - rPointer;
            else return FIFOSize - rPointer + wPointer;
        }

        public void writeByte(byte val)
        {
            data[wPointer] = val;
            wPointer++;
            if (wPointer >= FIFOSize) wPointer = 0;
        }

        public Fifo(int fifoSize)
        {
            FIFOSize = fifoSize;
            rPointer = wPointer = 0;
            data = new byte[FIFOSize];
        }
    }
}
