/*
 * A numbered point in 3D, an index with X, Y and Z, filled by the four-argument constructor or
 * left at zero by the empty one.
 */
namespace PlayDesigner.Data_Structures
{
    public class Vertex
    {
        public Vertex()
        {
        }

        public Vertex(int vertexIdx, double coordX, double coordY, double coordZ)
        {
            VertexIdx = vertexIdx;
            X = coordX;
            Y = coordY;
            Z = coordZ;
        }

        public int VertexIdx { get; set; }

        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }
    }
}
