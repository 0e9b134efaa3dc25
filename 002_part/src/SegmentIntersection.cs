using UnityEngine;


/// <summary>
/// Shortest distance between two 3D segments, with closest-point parameters s and t clamped to
/// 0..1.
/// </summary>
public class SegmentIntersection
{
public static float SegmentSegmentDistance(Vector3 segment1Start, Vector3 segment1End, Vector3 segment2Start, Vector3 segment2End)
{
    float SMALL_NUM = 0.00000001f;
    Vector3 u;
	u = new Vector3();
	u.x = segment1End.x - segment1Start.x;
u.y = segment1End.y - segment1Start.y;
u.z = segment1End.z - segment1Start.z;
Vector3 v;
	v = new Vector3();
	v.x = segment2End.x - segment2Start.x;
v.y = segment2End.y - segment2Start.y;
v.z = segment2End.z - segment2Start.z;
Vector3 w;
	w = new Vector3();
	w.x = segment1Start.x - segment2Start.x;
w.y = segment1Start.y - segment2Start.y;
w.z = segment1Start.z - segment2Start.z;
    float    a = Vector3.Dot(u,u);
    float    b = Vector3.Dot(u,v);
    float    c = Vector3.Dot(v,v);
    float    d = Vector3.Dot(u,w);
    float    e = Vector3.Dot(v,w);
    // D is zero for parallel segments. For example, u=(1,0,0) and v=(2,0,0) give 1*4 - 2*2 = 0. A
    // zero-length segment also gives D = 0.
    float    D = a*c - b*b;
    float    sc, sN;
    float sD = D;
    float    tc, tN;
    float tD = D;

    // compute the line parameters of the two closest points
    if (D < SMALL_NUM) { // the lines are almost parallel
        // Parallel case: the closest point is fixed at segment 1's start, and only t is solved.
        sN = 0.0f;         // force using point P0 on segment S1
        sD = 1.0f;         // to prevent possible division by 0.0 later
        tN = e;
        tD = c;
    }
    else {                 // get the closest points on the infinite lines
        sN = (b*e - c*d);
        tN = (a*e - b*d);
        if (sN < 0.0f) {        // sc < 0 => the s=0 edge is visible
            sN = 0.0f;
            tN = e;
            tD = c;
        }
        else if (sN > sD) {  // sc > 1 => the s=1 edge is visible
            sN = sD;
            tN = e + b;
            tD = c;
        }
    }

    // When t is clamped to an end, s is re-solved against that end point and clamped in turn.
    if (tN < 0.0f) {            // tc < 0 => the t=0 edge is visible
        tN = 0.0f;
        // recompute sc for this edge
        if (-d < 0.0f)
            sN = 0.0f;
        else if (-d > a)
            sN = sD;
        else {
            sN = -d;
            sD = a;
        }
    }
    else if (tN > tD) {      // tc > 1 => the t=1 edge is visible
        tN = tD;
        // recompute sc for this edge
        if ((-d + b) < 0.0f)
            sN = 0;
        else if ((-d + b) > a)
            sN = sD;
        else {
            sN = (-d +  b);
            sD = a;
        }
    }
    // finally do the division to get sc and tc
    sc = (Mathf.Abs(sN) < SMALL_NUM ? 0.0f : sN / sD);
    tc = (Mathf.Abs(tN) < SMALL_NUM ? 0.0f : tN / tD);

    // get the difference of the two closest points
    u.x = w.x + (sc * u.x) - (tc * v.x);  // = S1(sc) - S2(tc)
u.y = w.y + (sc * u.y) - (tc * v.y);
u.z = w.z + (sc * u.z) - (tc * v.z);

    // For example, x-axis segments 0..1 at y=0 and at y=1 return 1.
    return Mathf.Sqrt(Vector3.Dot(u,u));   // return the closest distance
}
}
