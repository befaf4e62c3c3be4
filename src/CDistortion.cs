/*
 * Applies a lens-distortion post effect to one camera. Start checks image-effect support, takes
 * the assigned material and runs setup once. setup builds two off-axis projections from tangent
 * bounds and writes their scale and offset, plus the distortion coefficients, to the shader. One
 * set of bounds is limited by the distorted screen edges, the other by field-of-view angles passed
 * through a fitted inverse polynomial. OnPreCull re-sends the static coefficients every frame, so
 * the static setters take effect on the next frame, and OnRenderImage blits through the material.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(Camera))]
public class CDistortion : MonoBehaviour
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
    /// Static initializers run in text order, so curVr must be set before k1, k2, rok1 and bok1
    /// read from it.
    /// </summary>
    private static float[] curVr = zvr;
	
    
	
    /// <summary>
    /// The coefficients are static, so they are shared by every CDistortion instance.
    /// </summary>
    public static float k1 = curVr[0];

    public static float k2 =  curVr[1];

    public static float rok1= curVr[2];

	public static float rok2 = 0;
	
	public static float bok1 = curVr[3];
	
	public static float bok2 = 0;
    /// <summary>
    /// When image effects are unsupported the component disables itself and setup never runs.
    /// tmaterial must be assigned, because setup writes to material without a null check.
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
            // rok values go to the shader negated, while bok values go as they are.
            material.SetVector("_Distortion", new Vector4(k1, k2));
            material.SetVector("_DistortionROffset", new Vector4(-rok1, -rok2));
			material.SetVector("_DistortionBoffset", new Vector4(bok1, bok2));
			}
    }
	
	
	 /// <summary>
	 /// isK1 picks k1 over k2. The new value reaches the shader through OnPreCull, but _Projection
	 /// and _Unprojection keep their values from Start.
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
	/// OnPreCull negates these values before sending them.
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
			// With no material the frame is copied unchanged.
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
		

        // Mirrors the left-eye frustum by negating the horizontal offset term. The scale terms are
        // symmetric and stay as they are.
        if (!isLeft) // right eye
        {
            proj[0, 2] *= -1f;
            unproj[0, 2] *= -1f;
        }

        float aspect = 1;
        // Turns the matrix terms into shader scale and offset: the scales are halved, and each
        // offset has 1 subtracted and is then halved. For example, proj[0,0]=1 and proj[0,2]=0
        // give 0.5 and -0.5. With aspect 1 the division changes nothing.
        var viewport = new Vector4(proj[0, 0] / aspect, proj[1, 1] / aspect, proj[0, 2] - 1, proj[1, 2] - 1) / 2.0f;
        var viewportUnproj = new Vector4(unproj[0, 0], unproj[1, 1], unproj[0, 2] - 1, unproj[1, 2] - 1) / 2.0f;
        material.SetVector("_Projection", viewport);
        material.SetVector("_Unprojection", viewportUnproj);

		material.SetVector("_Distortion", new Vector4(k1, k2));
		material.SetVector("_DistortionROffset", new Vector4(-rok1, -rok2));
		material.SetVector("_DistortionBoffset", new Vector4(bok1, bok2));
		 
    }

   /// <summary>
   /// Builds an OpenGL-style off-axis perspective matrix from the left, top, right and bottom
   /// extents at the near plane; with n=1 the extents are tangents. For example, l=-1 and r=1 give
   /// m[0,0]=1 and m[0,2]=0. Equal l and r, or equal t and b, divide by zero.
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
    /// Each edge takes the tighter of two limits: the 50° field-of-view tangent and the screen edge
    /// passed through distort. Max applies to the negative left and bottom edges, Min to the
    /// positive top and right ones. With the defaults, the left edge is (0.005-0.031)/0.03525 ≈
    /// -0.738, which distorts to ≈ -0.764 and wins over -tan 50° ≈ -1.192.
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
    /// Uses the same bounds as the visible set but distorts the other side: the field-of-view
    /// tangents go through inverseDistor and the screen edges stay undistorted. Each inverseDistor
    /// call reruns the fit, so this does four identical fits.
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
    /// Computes r·(1 + k1·r² + k2·r⁴) in Horner form from the static coefficients. It is odd in r,
    /// so negative tangents keep their sign. With the defaults, r=1 gives 1.069748.
    /// </summary>
    public float distort(float r)
    {
        float r2 = r * r;
        return ((k2 * r2 + k1) * r2 + 1.0f) * r;
    }
	
    public  float  inverseDistor(float pK1,float  pK2 ,float r)
    {
		 // The incoming pK1 and pK2 are overwritten here before they are read; the fit samples
		 // distort, which uses the static k1 and k2.
		 ApproximateInverse(ref   pK1 , ref  pK2,1,10);
        float r2 = r * r; 
        return ((pK2 * r2 + pK1) * r2 + 1.0f) * r;
    }
    /// <summary>
    /// Solves the normal equations (AᵀA)c = Aᵀy for two unknowns with a closed-form 2×2 inverse. It
    /// returns null on a row-count mismatch or when there are not exactly 2 columns. A zero
    /// determinant gives infinities or NaN.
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
                // Reads matMInv transposed. AᵀA is symmetric, and so is its inverse, so the
                // product is unchanged.
                sum += matMInv[i, j] * vecAty[i];
            }
            vecOut[j] = sum;
        }

        return vecOut;
    }

    /// <summary>
    /// Samples r at maxRadius·(i+1)/numSamples (0.1 to 1.0 by default) and maps each through
    /// distort to rp. It then fits r − rp ≈ c1·rp³ + c2·rp⁵, so that rp·(1 + c1·rp² + c2·rp⁴)
    /// approximately undoes distort on that range. With numSamples 0, AᵀA is zero and both
    /// coefficients come out NaN.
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

            // At r=1 with the defaults, rp ≈ 1.069748, so Y ≈ -0.069748.
            Y[i] = (r - rp);
        }

        var k=  solveLeastSquares(A, Y);
        pK1 = (float)k[0];
        pK2 = (float)k[1];

    }


}
