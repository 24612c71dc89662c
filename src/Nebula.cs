/*
 * A background nebula sprite whose size, angle, position and colour are read from its transform
 * and SpriteRenderer and written through virtual Update methods, so subclasses can change how each
 * is applied. Create builds a new GameObject and adds the component; RequireComponent makes Unity
 * add the SpriteRenderer with it. Rotation is handed to a RotateAround component, added on demand
 * and destroyed by StopRotate, with IsRotate mirroring that state.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]

public class Nebula : OverridableMonoBehaviour
{
    public static Nebula Create(Sprite sprite, float size, float Angle,
                                Vector3 position, Color color)
    {
        GameObject newNebulaObj = new GameObject();
        newNebulaObj.name = "_new Nebula";
        newNebulaObj.transform.position = position;

        Nebula newNebulaCom = newNebulaObj.AddComponent<Nebula>();
        newNebulaCom.UpdateSprite(sprite);
        newNebulaCom.UpdateSize(size);
        newNebulaCom.UpdateAngle(Angle);
        newNebulaCom.UpdatePosition(position);
        newNebulaCom.UpdateColor(color);

        return newNebulaCom;
    }

    /// <summary>
    /// Shorter overload with no angle change and no object name, using a white tint.
    /// </summary>
    public static Nebula Create(Sprite sprite, float size, Vector3 position) 
    {
        GameObject newNebulaObj = new GameObject();
        Nebula newNebulaCom = newNebulaObj.AddComponent<Nebula>();
        newNebulaCom.UpdateSprite(sprite);
        newNebulaCom.UpdateSize(size);
        newNebulaCom.UpdatePosition(position);
        newNebulaCom.UpdateColor(Color.white);

        return newNebulaCom;
    }

    SpriteRenderer _rend;

    public SpriteRenderer Rend
    {
        get
        {
            // The renderer is looked up once, on first access, and then cached.
            if (_rend == null)
            {
                _rend = GetComponent<SpriteRenderer>();
            }
            return _rend;
        }
    }

    public Sprite Sprite
    {
        get
        {
            return Rend.sprite;
        }
    }

    public float Size
    {
        get
        {
            // Averages the x and y scale; since UpdateSize sets both to the same value, setting 3
            // reads back as 3.
            return (transform.localScale.x + transform.localScale.y) / 2f ;
        }
    }

    public float Angle
    {
        get
        {
            return transform.eulerAngles.z;
        }
    }

    public Vector3 Position
    {
        get
        {
            return transform.position;
        }
    }

    public Color Color
    {
        get
        {
            return Rend.color;
        }
    }

    public bool IsRotate { get; protected set; }

    public virtual void UpdateSprite(Sprite newSprite)
    {
        Rend.sprite = newSprite;
    }

    public virtual void UpdateSize(float newSize)
    {
        // z scale stays 1 so only the sprite plane is scaled.
        transform.localScale = new Vector3(newSize, newSize, 1);
    }

    public virtual void UpdateAngle(float newAngle)
    {
        // Adds the angle about the object's forward axis to the current Euler angles instead of
        // replacing them. On a fresh, unrotated object, 45 gives z = 45.
        transform.eulerAngles += transform.forward * newAngle;
    }

    public virtual void UpdatePosition(Vector3 newPosition)
    {
        this.transform.position = newPosition;
    }

    public virtual void UpdateColor(Color newColor)
    {
        Rend.color = newColor;
    }

    public virtual void Rotate(float speed)
    {
        // Reuses an existing RotateAround so repeated calls only update its speed.
        RotateAround around = GetComponent<RotateAround>();
        if (around == null)
        {
            around = gameObject.AddComponent<RotateAround>();
        }
        around.axis = Vector3.forward;
        around.speed = speed;
        around.isRotate = true;
        IsRotate = true;
    }

    public virtual void StopRotate()
    {
        RotateAround around = GetComponent<RotateAround>();
        if (around != null)
        {
            Destroy(around);
        }
        IsRotate = false;
    }
}
