/*
 * Packs values into a stream least significant bit first, holding the unfinished byte in buf with
 * c bits used. Flush zero-pads and writes that byte, and disposing also closes and disposes the
 * stream.
 */
using System;
using System.IO;

class BitWriter : IDisposable
{
    Stream stream;
    
    int buf;
    int c;

    public BitWriter(Stream stream)
    {
        this.stream = stream;
    }

    public Stream BaseStream { get { return stream; } }

    void IDisposable.Dispose()
    {
        Close();
        stream.Dispose();
    }

    public void Write(bool b)
    {
        Write(b ? 1 : 0, 1);
    }

    public void Write(int data, int n)
    {
        if (n < 0 | n > 32) throw new ArgumentOutOfRangeException("n");
        for (; ; )
        {
            if (c + n < 8)
            {
                buf |= (data & ((1 << n) - 1)) << c;
                c += n;
                break;
            }
            // Fills the byte's top 8 - c bits from data: with c = 3 and n = 6, five bits complete
            // the byte and one bit carries over.
            stream.WriteByte((byte)((buf | (data << c)) & 0xff));
            data >>= (8 - c);
            n -= (8 - c);
            buf = 0;
            c = 0;
        }
    }

    public void Close()
    {
        Flush();
        stream.Close();
    }

    public void Flush()
    {
        if (c > 0)
        {
            stream.WriteByte((byte)buf);
            buf = 0;
            c = 0;
        }
        stream.Flush();
    }
}
