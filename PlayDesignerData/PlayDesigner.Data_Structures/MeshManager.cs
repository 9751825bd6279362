/*
 * Remembers, for each loaded model file, the named mesh resources of its Viewport3D, and later
 * recovers a mesh's resource key by comparing geometry. AddMesh snapshots the MeshGeometry3D
 * entries of a viewport's Resources under the file name. GetMeshName scans that snapshot for a
 * mesh with equal Bounds and matching positions. The single Instance holds the cache for all
 * callers.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

namespace PlayDesigner.Data_Structures
{
    public class MeshManager
    {
        private MeshManager() { }

        public static MeshManager Instance
        {
            get
            {
                return _Instance;
            }
        }

        /// <summary>
        /// Outer key is the file name; the inner dictionary maps each mesh object to its resource
        /// key.
        /// </summary>
        private Dictionary<string, Dictionary<MeshGeometry3D, string>> _MeshDictionary = new Dictionary<string, Dictionary<MeshGeometry3D, string>>();

        public void AddMesh(string fileName, Viewport3D viewport3D)
        {
            if (_MeshDictionary.ContainsKey(fileName)) // If it already exists, replace it.
            {
                _MeshDictionary.Remove(fileName);
            }

            Dictionary<MeshGeometry3D, string> inner = new Dictionary<MeshGeometry3D, string>();
            // Only values that are MeshGeometry3D are kept. Each such key must be a string or the
            // cast throws, and the same mesh object stored under two keys makes Add throw.
            foreach(System.Collections.DictionaryEntry d in viewport3D.Resources)
            {
                if(d.Value is MeshGeometry3D)
                {
                    inner.Add(d.Value as MeshGeometry3D, (string)d.Key);
                }
            }

            _MeshDictionary.Add(fileName, inner);
        }

        /// <summary>
        /// Matches on geometry, not object identity: Bounds must be exactly equal, and every
        /// position must agree in order within 0.001 per axis. Normals and triangle indices are not
        /// compared. Returns the first match's key, or an empty string when the file is unknown or
        /// nothing matches.
        /// </summary>
        public string GetMeshName(string fileName, MeshGeometry3D meshGeometry3D)
        {
            if (_MeshDictionary.ContainsKey(fileName))
            {
                foreach (KeyValuePair<MeshGeometry3D, string> pair in _MeshDictionary[fileName])
                {
                    if (pair.Key.Bounds != meshGeometry3D.Bounds)
                    {
                        continue;
                    }

                    if (!Point3DCollectionsAreEqual(pair.Key.Positions, meshGeometry3D.Positions, 0.001))
                    {
                        continue;
                    }

                    return pair.Value;
                }
            }

            return "";
        }

        private bool Point3DCollectionsAreEqual(Point3DCollection collection1, Point3DCollection collection2, double tolerance)
        {
            // Differing counts fail at once, which also keeps the indexed loop in range for the
            // second collection.
            if(!(collection1.Count == collection2.Count))
            {
                return false;
            }

            for (int i = 0; i < collection1.Count; i++)
            {
                if (Math.Abs(collection1[i].X - collection2[i].X) > tolerance)
                {
                    return false;
                }
                if (Math.Abs(collection1[i].Y - collection2[i].Y) > tolerance)
                {
                    return false;
                }
                if (Math.Abs(collection1[i].Z - collection2[i].Z) > tolerance)
                {
                    return false;
                }
            }
            return true;
        }

        private static readonly MeshManager _Instance = new MeshManager();
    }
}
