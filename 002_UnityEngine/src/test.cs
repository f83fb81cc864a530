/*
 * Projected-shadow test. A second, disabled camera renders into a 1024×1024 render texture every
 * frame. A Projector's material receives that texture as _ShadowTex and the camera's GPU
 * view-projection matrix as ShadowMatrix. Holding A writes the texture to 11.png in streaming
 * assets. Two helpers build a view matrix from basis vectors and an orthographic projection from
 * view-space bounds.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class test : MonoBehaviour
{
    private RenderTexture shadowTexture;
    private Camera camera;
    private Camera camera1;
    private Shader depthShader;
    private Projector proj;
    private Matrix4x4 matVP;
    //camera 的投影矩阵
    private Matrix4x4 m_projMatrix = new Matrix4x4();
    public List<Transform> CharactorList;
    // Use this for initialization
    void Start()
    {
        depthShader = Shader.Find("depthShader");
        camera = GameObject.Find("Main Camera").GetComponent<Camera>();
        camera1 = GameObject.Find("Camera").GetComponent<Camera>();
        // Disabled cameras are not rendered automatically, so Update renders camera1 explicitly
        // once the matrix has been refreshed.
        camera1.enabled = false;
        int size = 1024;
        // A depth argument of 0 creates the texture without a depth buffer.
        shadowTexture = new RenderTexture(size, size, 0, RenderTextureFormat.ARGB32);
        shadowTexture.name = "shadowTexture" + GetInstanceID();
        shadowTexture.isPowerOfTwo = true;
        shadowTexture.hideFlags = HideFlags.DontSave;
        camera1.targetTexture = shadowTexture;
        proj = GameObject.Find("GameObject").GetComponent<Projector>();
        // The projector's frustum copies the main camera's clip planes and field of view, not
        // those of camera1.
        proj.nearClipPlane = camera.nearClipPlane;
        proj.farClipPlane = camera.farClipPlane;
        proj.fieldOfView = camera.fieldOfView;

        // Passing true to GetGPUProjectionMatrix adapts the projection to the platform's
        // conventions for rendering into a texture.
        matVP = GL.GetGPUProjectionMatrix(camera1.projectionMatrix, true) * camera1.worldToCameraMatrix;
        proj.material.SetMatrix("ShadowMatrix",matVP);
    }

    // Update is called once per frame
    void Update()
    {
        CreateCameraProjecterMatrix();
        proj.material.SetMatrix("ShadowMatrix", matVP);
        camera1.Render();
        proj.material.SetTexture("_ShadowTex", shadowTexture);
        if (Input.GetKey(KeyCode.A))
        {
            // While A is held, every frame overwrites the same PNG. ReadPixels reads from
            // RenderTexture.active, so the texture is made active before the read and reset
            // afterwards. The frame's copy is destroyed once written.
            Texture2D texture = new Texture2D(shadowTexture.width, shadowTexture.height);
            RenderTexture.active = shadowTexture;//设置保存的图片为camera渲染的图片  
            texture.ReadPixels(new Rect(0, 0, texture.width, texture.height), 0, 0);
            texture.Apply();
            RenderTexture.active = null;
            File.WriteAllBytes(Application.streamingAssetsPath + "/11.png", texture.EncodeToPNG());//用EncodeToPNG()把Texture2D转成png图片，用File类存到相应位置  
            Destroy(texture);
        }
        
    }

    private void CreateCameraProjecterMatrix()
    {
        // The bounds start at ±500000, so the first character position replaces them.
        // CharactorList must be assigned before Update runs.
        Vector3 v3Max = -Vector3.one * 500000;
        Vector3 v3Min = Vector3.one * 500000;
        for (int i = 0; i < CharactorList.Count; i++)
        {
            // MultiplyPoint3x4 applies camera1's view transform to each character's world
            // position, without a projective divide.
            Vector3 charactorPosInLight = camera1.worldToCameraMatrix.MultiplyPoint3x4(CharactorList[i].position);
            if (charactorPosInLight.x > v3Max.x)
            {
                v3Max.x = charactorPosInLight.x;
            }
            if (charactorPosInLight.y > v3Max.y)
            {
                v3Max.y = charactorPosInLight.y;
            }
            if (charactorPosInLight.z > v3Max.z)
            {
                v3Max.z = charactorPosInLight.z;
            }
            if (charactorPosInLight.x < v3Min.x)
            {
                v3Min.x = charactorPosInLight.x;
            }
            if (charactorPosInLight.y < v3Min.y)
            {
                v3Min.y = charactorPosInLight.y;
            }
            if (charactorPosInLight.z < v3Min.z)
            {
                v3Min.z = charactorPosInLight.z;
            }
        }
        Vector3 cc = v3Max - v3Min;
        Vector3 cc1 = cc;
        cc1.z = 0;
        float dis = cc1.magnitude;
        // The matrix is rebuilt from camera1 every frame, so moving that camera moves the
        // projected shadow.
        matVP = GL.GetGPUProjectionMatrix(camera1.projectionMatrix, true) * camera1.worldToCameraMatrix;
    }

    //生成自定义视角矩阵
    private void CreateViewMatrix(ref Matrix4x4 viewMatrix, Vector3 look, Vector3 up, Vector3 right, Vector3 pos)
    {
        // Rows are right, up and look, and the translation column holds the negated dot of each
        // axis with pos, which maps pos to the origin. Example: pos (0,0,5) with look (0,0,1)
        // gives ldotp -5, so the point (0,0,5) gets z 0. The axes are normalized here but not made
        // orthogonal.
        look.Normalize();
        up.Normalize();
        right.Normalize();

        float rdotp = -Vector3.Dot(right, pos);
        float udotp = -Vector3.Dot(up, pos);
        float ldotp = -Vector3.Dot(look, pos);

        viewMatrix.m00 = right.x; viewMatrix.m10 = up.x; viewMatrix.m20 = look.x; viewMatrix.m30 = 0f;
        viewMatrix.m01 = right.y; viewMatrix.m11 = up.y; viewMatrix.m21 = look.y; viewMatrix.m31 = 0f;
        viewMatrix.m02 = right.z; viewMatrix.m12 = up.z; viewMatrix.m22 = look.z; viewMatrix.m32 = 0f;

        viewMatrix.m03 = rdotp; viewMatrix.m13 = udotp; viewMatrix.m23 = ldotp; viewMatrix.m33 = 1f;
    }

    //生成自定义正交投影矩阵
    private void CreateOrthogonalProjectMatrix(ref Matrix4x4 projectMatrix, Vector3 v3MaxInViewSpace, Vector3 v3MinInViewSpace)
    {
        // X and Y are mapped to [-1,1] and Z to [0,1]. Example: x from -2 to 6 gives w 0.25 and dx
        // -0.5, so x=6 maps to 1 and x=-2 maps to -1. Z from 1 to 11 gives d 0.1 and dd -0.1, so
        // z=1 maps to 0 and z=11 maps to 1. Equal min and max on an axis divides by zero and gives
        // an infinite scale.
        float w = 2.0f / (v3MaxInViewSpace.x - v3MinInViewSpace.x);
        float h = 2.0f / (v3MaxInViewSpace.y - v3MinInViewSpace.y);
        float d;

        float dx = -0.5f * (v3MaxInViewSpace.x + v3MinInViewSpace.x) * w;
        float dy = -0.5f * (v3MaxInViewSpace.y + v3MinInViewSpace.y) * h;
        d = 1.0f / (v3MaxInViewSpace.z - v3MinInViewSpace.z);
        float dd = -v3MinInViewSpace.z * d;
        projectMatrix.m00 = w; projectMatrix.m01 = 0.0f; projectMatrix.m02 = 0.0f; projectMatrix.m03 = dx;
        projectMatrix.m10 = 0.0f; projectMatrix.m11 = h; projectMatrix.m12 = 0.0f; projectMatrix.m13 = dy;
        projectMatrix.m20 = 0.0f; projectMatrix.m21 = 0.0f; projectMatrix.m22 = d; projectMatrix.m23 = dd;
        projectMatrix.m30 = 0.0f; projectMatrix.m31 = 0.0f; projectMatrix.m32 = 0.0f; projectMatrix.m33 = 1.0f;
    }
}
