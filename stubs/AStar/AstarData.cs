// Stand-in for the A* Pathfinding Project's AstarData: the graphs of an AstarPath, loaded from a plain text
// graph file (UTF-8) in place of A*'s zipped format. The file (Resources/Config/<map>-graph) reads:
//
//   // comment lines start with "//"; blank lines are skipped
//   grid <width> <depth> <nodeSize> <centerX> <centerY> <centerZ>
//   <row 0: width characters>
//   ...
//   <row depth-1>
//
// Row k holds the nodes with z index k, its characters the nodes x = 0 .. width-1: '.' walkable, '#' blocked.
// The graph is flat and centred on (centerX, centerY, centerZ) in world space: node (x, z) has its centre at
// (centerX + (x + 0.5 - width / 2) * nodeSize, centerY, centerZ + (z + 0.5 - depth / 2) * nodeSize).
// Numbers use '.' for decimals. The graph settings file (<map>-graph-settings) is not read here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Pathfinding
{
    public class AstarData
    {
        public GridGraph[] graphs = new GridGraph[0];

        /// <summary>Replaces the graphs with the one the graph file describes; throws FormatException on a bad file.</summary>
        public void DeserializeGraphs(byte[] bytes)
        {
            var lines = new List<string>();
            using (var reader = new StringReader(Encoding.UTF8.GetString(bytes)))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length > 0 && !line.StartsWith("//"))
                        lines.Add(line);
                }
            }
            var header = lines.Count == 0 ? new string[0] : lines[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (header.Length != 7 || header[0] != "grid")
                throw new FormatException("A graph file starts with: grid <width> <depth> <nodeSize> <centerX> <centerY> <centerZ>");
            var numbers = header.Skip(1).Select(text => float.Parse(text, CultureInfo.InvariantCulture)).ToArray();
            int width = (int)numbers[0];
            int depth = (int)numbers[1];
            if (lines.Count != depth + 1)
                throw new FormatException("The graph file has " + (lines.Count - 1) + " rows, not " + depth);
            var walkable = new bool[width * depth];
            for (int z = 0; z < depth; z++)
            {
                var row = lines[z + 1];
                if (row.Length != width || row.Any(c => c != '.' && c != '#'))
                    throw new FormatException("Row " + z + " of the graph file is not " + width + " characters of '.' and '#'");
                for (int x = 0; x < width; x++)
                    walkable[z * width + x] = row[x] == '.';
            }
            graphs = new[] { new GridGraph(width, depth, numbers[2], new Vector3(numbers[3], numbers[4], numbers[5]), walkable) };
        }
    }
}
