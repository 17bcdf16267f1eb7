/*
 * Keeps an amount between 0 and MaxValue. Spending lowers it, and a per-second drain lowers it
 * while use is switched on. It is raised by a percentage, by whole units, or by a timed restore
 * when Restore is set and use is off. Every write to Value runs callback.
 */
using UnityEngine;

public  class Barrel : MonoBehaviour {
   
    
    /// <summary>Ёмкость бака</summary>
	public   float MaxValue;
    [SerializeField]
    private float _value;
    /// <summary>Величина</summary>
    public float Value
    { get { return _value; }
      set
      {
            _value = value;
            if (callback != null) callback();
      }
    }
    /// <summary>Расход</summary>
    public float UsageValue =1;
    /// <summary>Восстановление</summary>
    public bool Restore;
    /// <summary>Время восстановления</summary>
    public float RestoreTime;

    [HideInInspector]
    public System.Action callback;
    private bool isUse;


    public void Use(bool _use)
    {
        isUse = _use;
    }


    public void Use(float _using)
    {
        Value = Mathf.Clamp(Value-_using, 0, MaxValue);
    }

    void Use()
    {
        Value = Mathf.Clamp(Value- (Time.deltaTime*UsageValue), 0, MaxValue);
    }

    public void Increase(float amount)
    {
        // amount is a percentage of MaxValue: with MaxValue 200 and amount 10, Value rises by 20,
        // capped at MaxValue.
        if (Value + (MaxValue / 100) * amount <= MaxValue)
        {
            Value = Value + (MaxValue / 100) * amount;
        }
        else
        {
            Value = MaxValue;
        }

    }

    /// <summary>
    /// Adds whole units, not a percentage; Increase(5) picks this overload, Increase(5f) the
    /// percentage one.
    /// </summary>
    public void Increase(int count)
    {
        Value =(Mathf.Clamp(Value + count, 0, MaxValue));     
    }

    public void Update()
    {
        if(isUse)
        {
            Use();
        }
        else if (Restore)
        {
            // Refills at MaxValue/RestoreTime per second, so going from empty to full takes
            // RestoreTime seconds; draining takes priority over restoring.
            Value = (Mathf.Clamp(Value + (MaxValue / RestoreTime * Time.deltaTime), 0, MaxValue));
        }
    }



}
