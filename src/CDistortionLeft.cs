/*
 * Renders a lens-distortion post effect for one camera. Its coefficients are static and shared by
 * every CDistortionLeft instance, and are kept apart from any other class. setup runs once at
 * Start: it derives visible and undistorted tangent bounds, turns each into an off-axis
 * projection, and sends their scale and offset to the material. OnPreCull re-sends the current
 * coefficients each frame, and OnRenderImage blits through the material. The inverse coefficients
 * used for the undistorted bounds come from a least-squares fit over samples of distort.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(Camera))]
public class CDistortionLeft : MonoBehaviour
{
	public bool isLeft ;

    private float VerticalLensOffset;
    private Camera camera;
    public Material tmaterial;
	private Material material;
	private Shader shader;

    private float outer = 50;
    private float inner = 50;
    private float upper = 50;
    private float lower = 50;
    private float screenWidth = 0.124f;
    private float screenHeight = 0.0705f;
    private float screenDistance = 0.03525f;
    private float separation = 0.072f;

    private static float[] gearvr = new float[]{ 0.3405f, 0.1333f, 0.0251f, 0.0283f,0.124f,0.0705f,0.062f};
	private static float[] zvr    = new float[]{ 0.058718f, 0.01103f, 0.00669f, 0.0112f };
	 
    /// <summary>
    /// curVr has to be initialized before the fields below read its elements, because static
    /// initializers run in text order.
    /// </summary>
    private static float[] curVr = zvr;
	
    
	
    public static float k1 = curVr[0];

    public static float k2 =  curVr[1];

    public static float rok1= curVr[2];

	public static float rok2 = 0;
	
	public static float bok1 = curVr[3];
	
	public static float bok2 = 0;
    /// <summary>
    /// If image effects are unsupported the component disables itself and returns before setup, so
    /// material stays null. Otherwise tmaterial must be set, because setup uses material without a
    /// check.
    /// </summary>
    void Start()
    {
        if (!SystemInfo.supportsImageEffects)
        {
            Debug.Log("System does not support image effects");
            enabled = false;
            return;
        }
        camera = GetComponent<Camera>();
		
        material = tmaterial;

        setup();
    }

    void  OnPreCull() {

        if (material != null)
        {
           // Runs before each cull, so static setter changes appear on the next rendered frame.
           // rok values are sent negated.
           material.SetVector("_Distortion", new Vector4(k1, k2));
			material.SetVector("_DistortionROffset", new Vector4(-rok1, -rok2));
			material.SetVector("_DistortionBoffset", new Vector4(bok1, bok2));
		
			}
    }
	
	
	 /// <summary>
	 /// isK1 selects k1, otherwise k2. Only the per-frame coefficients change; the projection
	 /// vectors from setup stay as they are.
	 /// </summary>
	 public static void  setKValue ( float pK ,bool isK1)
    {

		if(isK1)
		{
        k1 = pK  ;
		}
		else
		{
		 k2 = pK ;
		}
    }
	
	 public static void    setBOKValue (float pK , bool isK1) 	
    {
		if(isK1)
		{
        bok1 = pK  ;
		}
		else
		{
		 bok2 = pK ;
		}
    }
	
	/// <summary>
	/// Sent negated by OnPreCull.
	/// </summary>
	public static void    setROKValue (float pK , bool isK1) 	
    {
		if(isK1)
		{
        rok1 = pK  ;
		}
		else
		{
		 rok2 = pK ;
		}
    }

    void OnRenderImage(RenderTexture sourceTexture, RenderTexture destTexture)
    {
        if (material != null)
        {
			Graphics.Blit( sourceTexture ,destTexture, material  );			
        }
        else
        { 
			// With no material the source passes through unchanged.
			Graphics.Blit( sourceTexture  , destTexture );
        }
    }
 
    void setup()
    {

        var tans = new float[4];
 
 
        
        GetLeftEyeVisibleTanAngles(ref tans);
        var proj = MakeProjection(tans[0], tans[1], tans[2], tans[3], 1, 1000);

        GetLeftEyeNoLensTanAngles(ref tans);
        var unproj = MakeProjection(tans[0], tans[1], tans[2], tans[3], 1, 1000);
		

        // isLeft, not the class name, decides mirroring: false negates the horizontal offset term.
        if (!isLeft) // right eye
        {
            proj[0, 2] *= -1f;
            unproj[0, 2] *= -1f;
        }

        float aspect = 1;
        // Halves the scales and turns each offset o into (o-1)/2. For example, proj[1,2]=0 becomes
        // -0.5. aspect is 1, so its division has no effect.
        var viewport = new Vector4(proj[0, 0] / aspect, proj[1, 1] / aspect, proj[0, 2] - 1, proj[1, 2] - 1) / 2.0f;
        var viewportUnproj = new Vector4(unproj[0, 0], unproj[1, 1], unproj[0, 2] - 1, unproj[1, 2] - 1) / 2.0f;
        material.SetVector("_Projection", viewport);
        material.SetVector("_Unprojection", viewportUnproj);

		material.SetVector("_Distortion", new Vector4(k1, k2));
		material.SetVector("_DistortionROffset", new Vector4(-rok1, -rok2));
		material.SetVector("_DistortionBoffset", new Vector4(bok1, bok2));
		 
    }

   /// <summary>
   /// Builds an off-axis perspective matrix from the l, t, r, b near-plane extents; with n=1 these
   /// are tangents. For example, t=1 and b=-1 give m[1,1]=1 and m[1,2]=0. Equal opposite extents
   /// divide by zero.
   /// </summary>
   static Matrix4x4 MakeProjection(float l, float t, float r, float b, float n, float f)
    {
        var m = Matrix4x4.zero;
        m[0, 0] = 2 * n / (r - l);
        m[0, 2] = (r + l) / (r - l);
        m[1, 1] = 2 * n / (t - b);
        m[1, 2] = (t + b) / (t - b);
        m[2, 2] = (n + f) / (n - f);
        m[2, 3] = 2 * n * f / (n - f);
        m[3, 2] = -1;
        return m;
    }

    /// <summary>
    /// Tightens each field-of-view tangent to the distorted screen edge: Max for the negative
    /// edges, Min for the positive ones. With the defaults, the top edge is 0.03525/0.03525 = 1,
    /// which distorts to 1.069748 and is below tan 50° ≈ 1.192, so the screen limit wins.
    /// </summary>
    public void GetLeftEyeVisibleTanAngles(ref float[] result) {
        var outerTan = (float)Math.Tan(-outer * Math.PI / 180.0);
        var upperTan = (float)Math.Tan(upper * Math.PI / 180.0);
        var innerTan = (float)Math.Tan(inner * Math.PI / 180.0);
        var lowerTan = (float)Math.Tan(-lower * Math.PI / 180.0);
        // The mesh's left/right boundaries are defined by klensCenter + screenWidth/4
        // Note that we purposely do NOT take the actual lens center into account because that
        // would restrict our ability to adjust the lens center away later.
        var xEyeOffsetAtLensPlane_m = screenWidth / 4;
        var yEyeOffsetAtLensPlane_m = screenHeight / 2;
        // How far the lenses can slide horizontally, without getting cut off by screen edges
        var xSlideRoom_m = separation / 2 - xEyeOffsetAtLensPlane_m;
        // How far the lenses can slide vertically, without getting cut off by screen edges
        var ySlideRoom_m = -VerticalLensOffset;
        var distanceFromEyeToLensPlane = screenDistance;
        var eyeTexLeft = distort((xSlideRoom_m - xEyeOffsetAtLensPlane_m) / distanceFromEyeToLensPlane);
        var eyeTexTop = distort((ySlideRoom_m + yEyeOffsetAtLensPlane_m) / distanceFromEyeToLensPlane);
        var eyeTexRight = distort((xSlideRoom_m + xEyeOffsetAtLensPlane_m) / distanceFromEyeToLensPlane);
        var eyeTexBottom = distort((ySlideRoom_m - yEyeOffsetAtLensPlane_m) / distanceFromEyeToLensPlane);

        result[0] = Math.Max(outerTan, eyeTexLeft);
        result[1] = Math.Min(upperTan, eyeTexTop);
        result[2] = Math.Min(innerTan, eyeTexRight);
        result[3] = Math.Max(lowerTan, eyeTexBottom);
    }

    /// <summary>
    /// Applies inverseDistor to the field-of-view tangents and leaves the screen edges undistorted.
    /// Each call reruns ApproximateInverse, so one call fits the same coefficients four times.
    /// </summary>
    public void GetLeftEyeNoLensTanAngles(ref float[] result)
    {
        var outerTan = inverseDistor(k1, k2, (float)Math.Tan(-outer * Math.PI / 180.0));
        var upperTan = inverseDistor(k1, k2, (float)Math.Tan(upper * Math.PI / 180.0));
        var innerTan = inverseDistor(k1, k2, (float)Math.Tan(inner * Math.PI / 180.0));
        var lowerTan = inverseDistor(k1, k2, (float)Math.Tan(-lower * Math.PI / 180.0));
        var xEyeOffsetAtLensPlane_m = screenWidth / 4;
        var yEyeOffsetAtLensPlane_m = screenHeight / 2;
        var xSlideRoom_m = separation / 2 - xEyeOffsetAtLensPlane_m;
        var ySlideRoom_m = -VerticalLensOffset;
        var distanceFromEyeToLensPlane = screenDistance;
        var eyeTexLeft = (xSlideRoom_m - xEyeOffsetAtLensPlane_m) / distanceFromEyeToLensPlane;
        var eyeTexTop = (ySlideRoom_m + yEyeOffsetAtLensPlane_m) / distanceFromEyeToLensPlane;
        var eyeTexRight = (xSlideRoom_m + xEyeOffsetAtLensPlane_m) / distanceFromEyeToLensPlane;
        var eyeTexBottom = (ySlideRoom_m - yEyeOffsetAtLensPlane_m) / distanceFromEyeToLensPlane;

        result[0] = Math.Max(outerTan, eyeTexLeft);
        result[1] = Math.Min(upperTan, eyeTexTop);
        result[2] = Math.Min(innerTan, eyeTexRight);
        result[3] = Math.Max(lowerTan, eyeTexBottom);
    }

	
    /// <summary>
    /// Computes the radial polynomial r·(1 + k1·r² + k2·r⁴) from the static coefficients. For
    /// example, r=1 with the defaults gives 1.069748.
    /// </summary>
    public float distort(float r)
    {
        float r2 = r * r;
        return ((k2 * r2 + k1) * r2 + 1.0f) * r;
    }
	
    public  float  inverseDistor(float pK1,float  pK2 ,float r)
    {
		 // This overwrites the passed pK1 and pK2 before they are used. The fit itself reads the
		 // static k1 and k2 through distort.
		 ApproximateInverse(ref   pK1 , ref  pK2,1,10);
        float r2 = r * r; 
        return ((pK2 * r2 + pK1) * r2 + 1.0f) * r;
    }
    /// <summary>
    /// Solves (AᵀA)c = Aᵀy for exactly two unknowns using the 2×2 determinant formula. Null comes
    /// back on dimension mismatch or a column count other than 2, and a zero determinant yields
    /// infinities or NaN.
    /// </summary>
    double[] solveLeastSquares(double[,] matA, double[] vecY)
    {
        int numSamples = matA.GetLength(0);
        if (numSamples != vecY.Length)
        {
            Debug.LogError("Matrix / vector dimension mismatch");
            return null;
        }

        int numUnknowns = matA.GetLength(1);
        if (numUnknowns != 2)
        {
            Debug.LogError("Only 2 coefficients supported.");

            return null;

        }

        // M=A^T*A
        double[,] matM = new double[numUnknowns, numUnknowns];
        for (var k = 0; k < numUnknowns; k++)
        {
            for (var j = 0; j < numUnknowns; j++)
            {
                double sum = 0;
                for (var i = 0; i < numSamples; i++)
                {
                    sum += matA[i, j] * matA[i, k];
                }
                matM[j, k] = sum;
            }
        }



        // take inverse of M
        double[,] matMInv = new double[numUnknowns, numUnknowns];
        double det = matM[0, 0] * matM[1, 1] - matM[0, 1] * matM[1, 0];
        matMInv[0, 0] = matM[1, 1] / det;
        matMInv[1, 1] = matM[0, 0] / det;
        matMInv[0, 1] = -matM[1, 0] / det;
        matMInv[1, 0] = -matM[0, 1] / det;

        // multiply by A^T
        double[] vecAty = new double[numUnknowns];
        for (var j = 0; j < numUnknowns; j++)
        {
            double sum = 0;
            for (var i = 0; i < numSamples; i++)
            {
                sum += matA[i, j] * vecY[i];
            }
            vecAty[j] = sum;
        }

        // multiply  M^-1 by vecAty
        double[] vecOut = new double[numUnknowns];
        for (var j = 0; j < numUnknowns; j++)
        {
            double sum = 0;
            for (var i = 0; i < numUnknowns; i++)
            {
                // Uses matMInv transposed, which gives the same product because the inverse of the
                // symmetric AᵀA is symmetric.
                sum += matMInv[i, j] * vecAty[i];
            }
            vecOut[j] = sum;
        }

        return vecOut;
    }

    /// <summary>
    /// Fits coefficients so that rp·(1 + c1·rp² + c2·rp⁴) maps distort(r) back to r over numSamples
    /// evenly spaced radii up to maxRadius. Column j holds rp^(3+2j), and Y holds the residual r −
    /// rp. For example, with the defaults r=0.1 gives rp ≈ 0.10059.
    /// </summary>
    public   void ApproximateInverse(ref float pK1,ref float pK2 ,float maxRadius = 1, int numSamples = 10)
    {
        int numUnknowns = 2;

        double[,] A = new double[numSamples, numUnknowns];
        double[] Y = new double[numSamples];
        for (var i = 0; i < numSamples; i++)
        {
            var r = maxRadius * (i + 1) / numSamples;
            double rp = distort(r);
            double v = rp;
            for (var j = 0; j < numUnknowns; j++)
            {
                // vn+1 = vn * r^2
                v *= rp * rp;
                A[i, j] = v;
            }

            Y[i] = (r - rp);
        }

        // The returned array is indexed without a null check. The array sizes built here always
        // match what solveLeastSquares accepts.
        var k=  solveLeastSquares(A, Y);
        pK1 = (float)k[0];
        pK2 = (float)k[1];

    }


}
