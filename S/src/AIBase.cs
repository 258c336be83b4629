/*
 * Holds an AI's control flag, current enemy and nearest teammate, and keeps them on the
 * reflectively loaded object when the base class has one. Each property reads or writes the
 * matching underscore field on constructorObj through FieldInfo, and falls back to its own backing
 * field when constructorObj is null.
 */
using System.Reflection;

//AI基类
public class AIBase : CharaCallBase {

    /// <summary>
    /// The three FieldInfo members are resolved by name from constructorType in the constructor and
    /// stay null when that type is null.
    /// </summary>
    private FieldInfo aiControlField;
    protected bool _aiControl;
    //UNITY专用接口，外部不可调用

    private FieldInfo enemyField;
    protected CharaCtl _enemy;

    private FieldInfo recentTeammatesField;
    protected CharaCtl _recentTeammates;

    public float aiLevel = 1f;

    //构造函数，请勿使用
    public AIBase() { }

    //构造函数，请勿使用
    public AIBase(CharaCtl charaCtl, string dll,string typeName, bool aiControl) : base(charaCtl, dll, typeName) {
        // The initial flag and the null enemy go through the properties, so they land on
        // constructorObj when it exists; with no constructorType the backing fields keep their
        // defaults, whatever aiControl was passed.
        if(constructorType != null) {
            enemyField = constructorType.GetField("_enemy", fieldBindingFlags);
            recentTeammatesField = constructorType.GetField("_recentTeammates", fieldBindingFlags);
            aiControlField = constructorType.GetField("_aiControl", fieldBindingFlags);
            this.aiControl = aiControl;
            this.enemy = null;
        }
    }

    public bool aiControl {
        get {
            if (constructorObj == null) {
                return _aiControl;
            } else {
                return (bool)aiControlField.GetValue(constructorObj);
            }
        }
        set {
            if (constructorObj == null) {
                _aiControl = value;
            } else {
                aiControlField.SetValue(constructorObj, value);
            }
        }
    }

    public CharaCtl enemy {
        get {
            if(constructorObj == null) {
                return _enemy;
            } else {
                return (CharaCtl)enemyField.GetValue(constructorObj);
            }
        }
        set {
            if (constructorObj == null) {
                _enemy = value;
            } else {
                enemyField.SetValue(constructorObj, value);
            }
        }
    }

    /// <summary>
    /// 角色销毁时回收,将AI对象移出网络ID表
    /// </summary>
    public void Recovery() {
        NetWorkIDManager.RemoveIDObject(netID, constructorObj);
    }

    public CharaCtl recentTeammates {
        get {
            if (constructorObj == null) {
                return _recentTeammates;
            } else {
                return (CharaCtl)recentTeammatesField.GetValue(constructorObj);
            }
        }
        set {
            if (constructorObj == null) {
                _recentTeammates = value;
            } else {
                recentTeammatesField.SetValue(constructorObj, value);
            }
        }
    }
}
