/*
 * Geometry helpers for lines plus routines that remove every child of a scene object. The
 * intersection routine solves in the X–Z plane only, while the projection works on all three axes.
 * The child-removal overloads differ only in how they take the parent and whether destruction
 * waits for the end of the frame.
 */
using UnityEngine;

public class BRIDAVAN_Utils : MonoBehaviour
{
    public static Vector3 PuntoInterseccion(Vector3 puntoRecta1, Vector3 direccionRecta1, Vector3 puntoRecta2, Vector3 direccionRecta2)
    {
        double m, n, p, q, a, b, c, d, x, y;
        Vector3 aux;

        //Asegurarnos que la coordenada Z no es nula en el vector recta1
        if (direccionRecta1.z == 0)
        {
            aux = puntoRecta1;
            puntoRecta1 = puntoRecta2;
            puntoRecta2 = aux;

            aux = direccionRecta1;
            direccionRecta1 = direccionRecta2;
            direccionRecta2 = aux;
        }

        m = puntoRecta1.x;
        n = puntoRecta1.z;
        p = direccionRecta1.x;
        q = direccionRecta1.z;
        double r = puntoRecta2.x;
        a = puntoRecta2.z;
        b = direccionRecta2.x;
        c = direccionRecta2.z;

        d = (r - m - (a - n) * (p / q)) / ((p / q) * c - b);
        y = (a - n + c * d) / q;

        return puntoRecta1 + direccionRecta1 * (float)y;
    }

    public static Vector3 PuntoMasProximoARecta(Vector3 puntoRecta1, Vector3 puntoRecta2, Vector3 puntoAnalisis)
    {
        Vector3 puntoMasProximoRecta = new Vector3();

        Vector3 vectorProyeccion = puntoRecta1 - puntoRecta2;
        Vector3 vectorPuntoAnalisis = puntoAnalisis - puntoRecta2;

        float numerador = vectorPuntoAnalisis.x * vectorProyeccion.x + vectorPuntoAnalisis.y * vectorProyeccion.y + vectorPuntoAnalisis.z * vectorProyeccion.z;
        float denominador = vectorProyeccion.x * vectorProyeccion.x + vectorProyeccion.y * vectorProyeccion.y + vectorProyeccion.z * vectorProyeccion.z;

        // Projects puntoAnalisis onto the infinite line, and the parameter is not clamped to the
        // segment. For a line (2,0,0)–(0,0,0) and point (1,5,0): 2/4 = 0.5, so the result is
        // (1,0,0).
        float parametro = numerador * (1 / denominador);

        puntoMasProximoRecta = puntoRecta2 + vectorProyeccion * parametro;

        return puntoMasProximoRecta;
    }

    public static void DestroyAllMyChilds(GameObject obj)
    {
        // Children are gathered first because DestroyImmediate detaches each one at once, which
        // would shift the GetChild indices during the loop.
        Transform[] trans = new Transform[obj.transform.childCount];
        for (int i = 0; i < trans.Length; i++)
        {
            trans[i] = obj.transform.GetChild(i);
        }

        for (int i = 0; i < trans.Length; i++)
        {
            Object.DestroyImmediate(trans[i].gameObject);
        }
    }

    public static void DestroyAllMyChilds(Transform obj)
    {
        Transform[] trans = new Transform[obj.childCount];
        for (int i = 0; i < trans.Length; i++)
        {
            trans[i] = obj.GetChild(i);
        }

        for (int i = 0; i < trans.Length; i++)
        {
            Object.DestroyImmediate(trans[i].gameObject);
        }
    }

    public static void DestroyAllMyChilds(Transform obj, bool inmediately)
    {
        Transform[] trans = new Transform[obj.childCount];
        for (int i = 0; i < trans.Length; i++)
        {
            trans[i] = obj.GetChild(i);
        }

        for (int i = 0; i < trans.Length; i++)
        {
            // Destroy defers removal to the end of the frame, so the children still exist for the
            // rest of it.
            if (inmediately)
                Object.DestroyImmediate(trans[i].gameObject);
            else
                Object.Destroy(trans[i].gameObject);
        }
    }
}
