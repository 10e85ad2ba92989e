// Part of the toolkit server stand-in (see Server.cs): rendering a document is not rebuilt; this
// writes a minimal valid one-page PDF that lists lines of text.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ToolkitServer
{
    public static class MinimalPdf
    {
        public static byte[] Create(IList<string> pLines)
        {
            StringBuilder content = new StringBuilder("BT /F1 12 Tf 50 760 Td 16 TL\n");
            foreach (string line in pLines)
            {
                content.Append('(').Append(Escape(line)).Append(") Tj T*\n");
            }
            content.Append("ET\n");

            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
                "<< /Length " + content.Length + " >>\nstream\n" + content + "endstream"
            };

            MemoryStream pdf = new MemoryStream();
            List<long> offsets = new List<long>();
            Write(pdf, "%PDF-1.4\n");
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                Write(pdf, (i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
            }
            long xref = pdf.Length;
            StringBuilder table = new StringBuilder("xref\n0 " + (objects.Length + 1) + "\n0000000000 65535 f \n");
            foreach (long offset in offsets)
            {
                table.Append(offset.ToString("D10")).Append(" 00000 n \n");
            }
            table.Append("trailer\n<< /Size " + (objects.Length + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            Write(pdf, table.ToString());
            return pdf.ToArray();
        }

        /// <summary>
        /// Escapes the string delimiters and keeps to ASCII, which the standard font shows.
        /// </summary>
        private static string Escape(string pText)
        {
            StringBuilder escaped = new StringBuilder();
            foreach (char c in pText)
            {
                if (c == '(' || c == ')' || c == '\\')
                {
                    escaped.Append('\\');
                }
                escaped.Append(c < 32 || c > 126 ? '?' : c);
            }
            return escaped.ToString();
        }

        private static void Write(Stream pStream, string pText)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(pText);
            pStream.Write(bytes, 0, bytes.Length);
        }
    }
}
