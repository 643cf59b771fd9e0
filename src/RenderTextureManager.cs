/*
 * Manages post-processing render targets behind one interface that can bind a texture to a
 * material or globally and make it the draw target. A plain wrapper covers a whole RenderTexture.
 * An uber texture is one wide RenderTexture split into equal side-by-side cells, each wrapped so
 * that binding sets a scale and offset selecting its slice and targeting sets a viewport over its
 * rectangle. The static manager allocates uber textures, frees each one once all its cells are
 * released, and offers blit, mesh-draw and skybox-clear helpers that route through the wrappers.
 */
using System;
using UnityEngine;
using System.Collections.Generic; 

public class RenderTextureManager
{
    /// <summary>
    /// Аллоцируем N текстур, размер текстуры в возвращаемых обертках - логический, на самом деле памяти
    /// выделается больше, ровно в count раз
    /// </summary>
    /// <param name="count">Количество выделяемых виртуальных интерфейсов текстур, выделяется памяти в count раз больше</param>
    /// <param name="width">Логическая ширина кусков UberTexture</param>
    /// <param name="height">Логическая высота кусков UberTexture</param>
    /// <returns></returns>
    public static UberCellRenderTextureWrapper[] AllocateUberTexture(int count, int width, int height)
    {
        UberRenderTexture retTex = new UberRenderTexture(count, width, height);
        _uberTextures.Add(retTex);
        UberCellRenderTextureWrapper[] ret = new UberCellRenderTextureWrapper[count];
        for (int i = 0; i < count; ++i)
        {
            ret[i] = retTex.AllocateUberCell(i);
        }
        return ret;
    }

    public static void ReleaseUberCell(UberCellRenderTextureWrapper cell)
    {
        // Walks backwards so removing an entry does not skip the next one. Each uber texture
        // clears the cell only if it owns it, and any texture left with no cells is released and
        // dropped from the list.
        for (int i = _uberTextures.Count - 1; i >= 0; --i)
        {
            _uberTextures[i].ReleaseCell(cell);
            if (_uberTextures[i].Empty())
            {
                _uberTextures[i].Release();
                _uberTextures.Remove(_uberTextures[i]);
            }
        }
    }

    /// <summary>
    /// The destination is set before the source is bound and SetPass is called, so the pass draws
    /// into it; the mesh is drawn with the given matrix.
    /// </summary>
    public static void DrawMeshNow(IRenderTextureWrapperInterface src, IRenderTextureWrapperInterface dst, 
        Mesh mesh, Material mat, int materialPassIdx, Matrix4x4 transformMatrix)
    {
        dst.SetAsDestination();
        src.ApplyToMaterial(mat, "_MainTex");
        mat.SetPass(materialPassIdx);    
        Graphics.DrawMeshNow(mesh, transformMatrix, 0);
    }
    
    public static void Blit(IRenderTextureWrapperInterface src, IRenderTextureWrapperInterface dst, Material mat, int materialPassIdx)
    {
        // A null destination makes the screen the draw target.
        if (dst != null)
            dst.SetAsDestination();
        else
            RenderTexture.active = null;
        
        // после того, как назначены все нужные кишки материала делается блит материалом на текущую текстуру
        src.ApplyToMaterial(mat, "_MainTex");
        
        // An orthographic 0..1 projection makes the four-vertex strip cover the whole viewport,
        // which for a cell is only its slice. Texture coordinates span 0..1, leaving source-slice
        // selection to the _MainTex_ST values bound above.
        GL.PushMatrix();
        GL.LoadOrtho();
        GL.LoadIdentity();

        // SetPass comes after the source is bound, so the pass picks up the new texture.
        mat.SetPass(materialPassIdx);

        GL.Begin(GL.TRIANGLE_STRIP);
        GL.TexCoord2(0.0f, 0.0f);
        GL.Vertex3(0.0f, 0.0f, 0.0f);
        GL.TexCoord2(1.0f, 0.0f);
        GL.Vertex3(1.0f, 0.0f, 0.0f);
        GL.TexCoord2(0.0f, 1.0f);
        GL.Vertex3(0.0f, 1.0f, 0.0f);
        GL.TexCoord2(1.0f, 1.0f);
        GL.Vertex3(1.0f, 1.0f, 0.0f);
        GL.End();
        GL.PopMatrix();
    }



    /// <summary>
    /// Copies five face textures from the scene skybox into mat, installs mat as the skybox for the
    /// clear, then restores the original skybox. Nothing happens when the scene has no skybox
    /// material.
    /// </summary>
    public static void PackedClearWithSkybox(IRenderTextureWrapperInterface src, IRenderTextureWrapperInterface dst, 
        Material mat, Camera camera)
    {
        Material tmp = RenderSettings.skybox;

        if (tmp)
        {
            mat.SetTexture("_FrontTex", tmp.GetTexture("_FrontTex"));
            mat.SetTexture("_BackTex", tmp.GetTexture("_BackTex"));
            mat.SetTexture("_LeftTex", tmp.GetTexture("_LeftTex"));
            mat.SetTexture("_RightTex", tmp.GetTexture("_RightTex"));
            mat.SetTexture("_UpTex", tmp.GetTexture("_UpTex"));

            src.ApplyToMaterial(mat, "_MainTex");
            dst.SetAsDestination();

            RenderSettings.skybox = mat;
            GL.ClearWithSkybox(false, camera);
            RenderSettings.skybox = tmp;
        }

    }

    public static void BindSource(Material material, string paramName, IRenderTextureWrapperInterface texture)
    {
        texture.ApplyToMaterial(material, paramName);
    }

    public static void BindSource(string paramName, IRenderTextureWrapperInterface texture)
    {
        texture.ApplyToGlobal(paramName);
    }

    void CreateRenderTexture(out RenderTexture renderTexture, int Width, int Height, RenderTextureFormat format, int DepthBits, FilterMode filterMode)
    {
        renderTexture = new RenderTexture(Width, Height, DepthBits, format);
        renderTexture.Create();
        renderTexture.name = "UberRenderTexture";
        renderTexture.hideFlags = HideFlags.HideAndDontSave;
        renderTexture.filterMode = filterMode;
    }
    /// <summary>
    /// Live uber textures; an entry leaves this list only through ReleaseUberCell.
    /// </summary>
    private static List<UberRenderTexture> _uberTextures = new List<UberRenderTexture>();
}

/// <summary>
/// Простая обертка для RenderTexture
/// </summary>
public class SingleRenderTextureWrapper : IRenderTextureWrapperInterface
{
    private RenderTexture renderTexture;
    public SingleRenderTextureWrapper(RenderTexture tex)
    {
        renderTexture = tex;
    }

    /// <summary>
    /// Scale 1,1 and offset 0,0 select the whole texture, in the same _ST form that cell wrappers
    /// use for their slice.
    /// </summary>
    public void ApplyToMaterial(Material mat, string paramName)
    {
        mat.SetTexture(paramName, renderTexture);
        mat.SetVector(paramName + "_ST", new Vector4(1.0f, 1.0f, 0.0f, 0.0f));
    }

    public void ApplyToGlobal(string paramName)
    {
        Shader.SetGlobalTexture(paramName, renderTexture);
        Shader.SetGlobalVector(paramName + "_ST", new Vector4(1.0f, 1.0f, 0.0f, 0.0f));
    }

    /// <summary>
    /// The viewport spans the full texture.
    /// </summary>
    public void SetAsDestination()
    {
        RenderTexture.active = renderTexture;
        GL.Viewport(new Rect(0.0f, 0.0f, renderTexture.width, renderTexture.height));
    }

    public RenderBuffer ColorBuffer()
    {
        return renderTexture.colorBuffer;
    }

    public RenderBuffer DepthBuffer()
    {
        return renderTexture.depthBuffer;
    }
}

/// <summary>
/// Класс, который описывает "кусок" UberRenderTexture
/// </summary>
public class UberCellRenderTextureWrapper : IRenderTextureWrapperInterface
{
    private int idx;
    private UberRenderTexture owner;

    public UberCellRenderTextureWrapper(UberRenderTexture texOwner, int cellIdx)
    {
        owner = texOwner;
        idx = cellIdx;
    }

    public UberRenderTexture Owner { get { return owner; } }
    /// <summary>
    /// Discards the contents of the whole shared texture, so every cell of the same owner loses its
    /// contents, not only this one.
    /// </summary>
    public void Discard()
    {
        owner.renderTexture.DiscardContents();
    }
    
    public void ApplyToMaterial(Material mat, string paramName)
    {
        mat.SetTexture(paramName, owner.renderTexture);
        // Scale x is 1/BuffersCount and offset x is idx/BuffersCount: with 4 cells, cell 2 samples
        // u from 0.5 to 0.75 of the shared texture.
        mat.SetVector(paramName + "_ST",
            new Vector4(1.0f / owner.BuffersCount, 1.0f, (1.0f * idx) / owner.BuffersCount, 0.0f));
    }

    public void ApplyToGlobal(string paramName)
    {
        Shader.SetGlobalTexture(paramName, owner.renderTexture);
        Shader.SetGlobalVector(paramName + "_ST",
            new Vector4(1.0f / owner.BuffersCount, 1.0f, (1.0f * idx) / owner.BuffersCount, 0.0f));
    }

    public void SetAsDestination()
    {
        RenderTexture.active = owner.renderTexture;
        // The viewport starts at idx times the cell width, so cell 2 of 256-wide cells covers
        // pixels 512 to 767.
        GL.Viewport(new Rect(idx * owner.OneBufferWidth, 0.0f, owner.OneBufferWidth, owner.OneBufferHeight));
    }

    public RenderBuffer ColorBuffer()
    {
        return owner.renderTexture.colorBuffer;
    }

    public RenderBuffer DepthBuffer()
    {
        return owner.renderTexture.depthBuffer;
    }
}

/// <summary>
/// Класс для создания и работы с UberRenderTexture. На самом деле он содержит в себе один RenderTexture, но по запросу резервирует
/// из него логические прямоугольнички, которые при рендере ограничиваются виртуальным вьюпортом.
/// </summary>
public class UberRenderTexture
{
    public RenderTexture renderTexture;
    public int BuffersCount;
    public int OneBufferWidth;
    public int OneBufferHeight;
    
    public UberRenderTexture(int VirtualBuffersCount, int VirtualBufferWidth, int VirtualBufferHeight)
    {
        Init(VirtualBuffersCount, VirtualBufferWidth, VirtualBufferHeight);
    }

    /// <summary>
    /// Выделить виртуальную позицию в текстуре
    /// </summary>
    /// <param name="cellIdx">индекс выделяемой позиции</param>
    /// <returns></returns>
	public UberCellRenderTextureWrapper AllocateUberCell(int cellIdx)
	{
		// cellIdx must be below the count given at construction, or the array store throws.
		// Allocating the same index twice replaces the first wrapper in the table.
		UberCellRenderTextureWrapper retCell = new UberCellRenderTextureWrapper(this, cellIdx);
		AllocatedCells[cellIdx] = retCell;
        return retCell;
	}

    /// <summary>
    /// После освобождения всех позиций класса можно снимать
    /// </summary>
    /// <param name="deadCell"></param>
    public void ReleaseCell(UberCellRenderTextureWrapper deadCell)
    {
        // Wrappers owned by another uber texture are ignored, which lets the manager offer each
        // cell to every texture.
        if (deadCell.Owner == this)
            for (int i = 0; i < AllocatedCells.Length; ++i)
            {
                if (AllocatedCells[i] == deadCell)
                {
                    AllocatedCells[i] = null;
                }
            }
    }

    public bool Empty()
    {
        if (AllocatedCells == null)
            return true;
        foreach (UberCellRenderTextureWrapper cell in AllocatedCells)
        {
            if (cell != null)
                return false;
        }
        return true;
    }

    /// <summary>
    /// то же, что и Destroy, нужно для более логического стиля в вызывающем коде
    /// </summary>
    public void Release()
    {
        DestroyResources();
    }

	void Init(int VirtualBuffersCount, int VirtualBufferWidth, int VirtualBufferHeight)
    {   
        AllocatedCells = new UberCellRenderTextureWrapper[VirtualBuffersCount];
        for (int i = 0; i < VirtualBuffersCount; i++)
            AllocatedCells[i] = null;
        // Sizes are kept so wrappers can compute their slice. The single texture is BuffersCount
        // cells wide and one cell high, ARGB32 with no depth buffer and bilinear filtering.
        BuffersCount = VirtualBuffersCount;
        OneBufferWidth = VirtualBufferWidth;
        OneBufferHeight = VirtualBufferHeight;
        
        // создается только 1 текстура - и это делается здесь
        CreateRenderTexture(out renderTexture, VirtualBuffersCount * OneBufferWidth, OneBufferHeight, RenderTextureFormat.ARGB32, 0, FilterMode.Bilinear);
    }



    void CreateRenderTexture(out RenderTexture renderTexture, int Width, int Height, RenderTextureFormat format, int DepthBits, FilterMode filterMode)
    {
        renderTexture = new RenderTexture(Width, Height, DepthBits, format);
        renderTexture.Create();
        renderTexture.name = TEXTURE_NAME;
        renderTexture.hideFlags = HideFlags.HideAndDontSave;
        renderTexture.filterMode = filterMode;
    }

    void DestroyResources()
    {
        // GPU memory is released before the object is destroyed, and the field is cleared so a
        // second call does nothing.
        if (renderTexture != null)
        {
            if (renderTexture.IsCreated())
                renderTexture.Release();
            UnityEngine.Object.DestroyImmediate(renderTexture);
            renderTexture = null;
        }
    }
    
    static readonly string TEXTURE_NAME = "_UberRenderTexture";

    /// <summary>
    /// Список аллоцированных кусочков
    /// </summary>
    UberCellRenderTextureWrapper[] AllocatedCells;
}
