/*
 * Holds a byte array that works as a double-ended queue: Push appends and Pop removes from the
 * end, while Unshift prepends and Shift removes from the front. Every change allocates a new array
 * and copies the kept bytes into it. Assigning null through Byte stores an empty array instead, so
 * buffer is never null.
 */
using System;
using UnityEngine;

namespace Framework
{
    public class BufferBuilder
    {
        private byte[] buffer;  
        public BufferBuilder() { 
            buffer = new byte[0]; 
        }

        /// <summary>
        /// Returns the internal array itself, not a copy, so it reflects the builder only until the
        /// next call that reallocates.
        /// </summary>
        public static implicit operator byte[](BufferBuilder buffer)
        {
            return buffer.buffer;
        }

        public static implicit operator BufferBuilder(byte[] buffer)
        {
            BufferBuilder builder = new BufferBuilder();
            builder.Push(buffer);
            return builder;
        }

        public byte[] Byte {
            get { return buffer; }
            set {  if (value == null) buffer = new byte[0]; else buffer = value; }
        }

        /// <summary>
        /// Scans for the first index where the whole pattern matches, and a match that would run
        /// past the end fails. For example, buffer {1,2,3} with pattern {3,4} gives -1, and an
        /// empty pattern gives -1.
        /// </summary>
        public int IndexOf(params byte[] data)
        {
            if (data.Length <= 0)
                return -1;
            int i;
            bool flag;
            for (i = 0; i < buffer.Length; i++)
            {
                if (buffer[i] == data[0])
                {
                    flag = true;
                    for (int j = 0; j < data.Length; j++)
                    {
                        if (i + j >= buffer.Length || buffer[i + j] != data[j])
                        {
                            flag = false;
                            break;
                        }
                    }
                    if (flag)
                        return i;
                }
            }
            return -1;
        }

        public void Push(byte[] data)
        {
            byte[] newBuffer = new byte[this.buffer.Length + data.Length];
            Buffer.BlockCopy(this.buffer, 0, newBuffer, 0, this.buffer.Length);
            Buffer.BlockCopy(data, 0, newBuffer, this.buffer.Length, data.Length);
            this.buffer = newBuffer;
        }

        /// <summary>
        /// A count below 1 is raised to 1, so Pop(0) still removes one byte, and a count above
        /// Length throws before anything changes. The last count bytes keep their order:
        /// {1,2,3,4}.Pop(2) returns {3,4} and leaves {1,2}.
        /// </summary>
        public byte[] Pop(int count = 1)
        {
            count = Mathf.Max(1, count);
            if (count > buffer.Length)
                throw new ArgumentOutOfRangeException("count");
            byte[] data = new byte[count];
            Buffer.BlockCopy(this.buffer, this.buffer.Length - data.Length, data, 0, data.Length);
            byte[] newBuffer = new byte[this.buffer.Length - data.Length];
            Buffer.BlockCopy(this.buffer, 0, newBuffer, 0, newBuffer.Length);
            this.buffer = newBuffer;
            return data;
        }

        public void Unshift(byte[] data)
        {
            byte[] newBuffer = new byte[this.buffer.Length + data.Length];
            Buffer.BlockCopy(data, 0, newBuffer, 0, data.Length);
            Buffer.BlockCopy(this.buffer, 0, newBuffer, data.Length, this.buffer.Length);
            this.buffer = newBuffer;
        }

        /// <summary>
        /// Peek does the bounds check and the copy, so an oversized count throws before the buffer
        /// shrinks. For example, {1,2,3}.Shift(2) returns {1,2} and leaves {3}.
        /// </summary>
        public byte[] Shift(int count = 1)
        {
            count = Math.Max(1, count);
            byte[] data = Peek(count);
            byte[] newBuffer = new byte[this.buffer.Length - count];
            Buffer.BlockCopy(this.buffer, count, newBuffer, 0, newBuffer.Length);
            this.buffer = newBuffer;
            return data;
        }

        public byte[] Peek(int count = 1)
        {
            count = Math.Max(1, count);
            if (count > buffer.Length)
                throw new ArgumentOutOfRangeException("count");
            byte[] data = new byte[count];
            Buffer.BlockCopy(this.buffer, 0, data, 0, data.Length);
            return data;
        }
        public void Clear() { buffer = new byte[0]; }
        public int Length
        {
            get { return buffer.Length; }
        }
    }
}
