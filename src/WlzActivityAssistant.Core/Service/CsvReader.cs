/*
 * Streams a semicolon-separated text file as string arrays, one per line. The file is opened anew
 * on each enumeration and closed when that enumeration ends or is disposed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace WlzActivityAssistant.Core.Service
{
    public class CsvReader : IEnumerable<string[]>
    {
        public CsvReader(string fileName)
        {
            FileName = fileName ?? throw new ArgumentNullException(nameof(fileName));
        }

        public IEnumerator<string[]> GetEnumerator()
        {
            using (var reader = new StreamReader(FileName))
            {
                while (!reader.EndOfStream)
                {
                    var line = reader.ReadLine();
                    // Splits on every ';' with no quote handling, so a field can't contain a
                    // semicolon.
                    yield return line?.Split(';');
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private string FileName { get; }
    }
}
