// Stand-in for 2D Toolkit: sprite collections and animation libraries are blank assets; sprites,
// text meshes and animators keep what they are given (collection, sprite name or id, colour, size).
using UnityEngine;

public class tk2dSpriteCollectionData : Object
{
    public Texture[] textures = new Texture[0];
}

public class tk2dSpriteAnimation : Object { }

public class tk2dBaseSprite : MonoBehaviour
{
    public tk2dSpriteCollectionData Collection;
    public string spriteName;
    public int spriteId;
    public Color color = Color.white;
    public Vector3 scale = Vector3.one;

    public bool SetSprite(string name) { spriteName = name; return true; }
    public bool SetSprite(tk2dSpriteCollectionData collection, string name) { Collection = collection; return SetSprite(name); }
    public void SetSprite(tk2dSpriteCollectionData collection, int id) { Collection = collection; spriteId = id; spriteName = null; }
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dAnimatedSprite : tk2dSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite
{
    public Vector2 dimensions = new Vector2(50f, 50f);
}

public class tk2dTiledSprite : tk2dBaseSprite
{
    public Vector2 dimensions = new Vector2(50f, 50f);
}

public class tk2dTextMesh : MonoBehaviour
{
    public string text = "";
    public Color color = Color.white;
}

public class tk2dSpriteAnimator : MonoBehaviour
{
    public tk2dSpriteAnimation Library;
}
