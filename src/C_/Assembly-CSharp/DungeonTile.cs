using System;
using UnityEngine;

public class DungeonTile : MonoBehaviour
{
    public string tileID;
    public uint type;
    protected Vector2 _gridPos;

    public virtual void activateTrap()
    {
    }

    public virtual void addSelfToGrid()
    {
        if (DungeonManager.isFloorTile(this))
        {
            DungeonManager.instance.floorLayer[(int) this._gridPos.x, (int) this._gridPos.y] = this;
        }
        else
        {
            DungeonManager.instance.creatureLayer[(int) this._gridPos.x, (int) this._gridPos.y] = this;
        }
    }

    public bool hasType(uint typeToTest)
    {
        return ((this.type & typeToTest) != 0);
    }

    public virtual void init()
    {
        SpriteRenderer componentInChildren = base.GetComponentInChildren<SpriteRenderer>();
        componentInChildren.sortingOrder = -((int) this._gridPos.y);
    }

    public virtual void onChat()
    {
    }

    public static DungeonTile spawnTile(GameObject tilePrefab, Vector2 gridPos, Transform parentTransform)
    {
        GameObject obj2 = (GameObject) UnityEngine.Object.Instantiate(tilePrefab);
        obj2.transform.parent = parentTransform;
        DungeonTile component = obj2.GetComponent<DungeonTile>();
        component.gridPos = gridPos;
        Vector2 vector = DungeonManager.instance.toActualCoord(gridPos);
        component.x = vector.x;
        component.y = vector.y;
        component.init();
        component.addSelfToGrid();
        return component;
    }

    public Vector2 gridPos
    {
        get
        {
            return this._gridPos;
        }
        set
        {
            this._gridPos = value;
        }
    }

    public float x
    {
        get
        {
            return base.transform.localPosition.x;
        }
        set
        {
            base.transform.localPosition = new Vector3(value, base.transform.localPosition.y, base.transform.localPosition.z);
        }
    }

    public float y
    {
        get
        {
            return base.transform.localPosition.y;
        }
        set
        {
            base.transform.localPosition = new Vector3(base.transform.localPosition.x, value, base.transform.localPosition.z);
        }
    }

    public float z
    {
        get
        {
            return base.transform.localPosition.z;
        }
        set
        {
            base.transform.localPosition = new Vector3(base.transform.localPosition.x, base.transform.localPosition.y, value);
        }
    }
}
