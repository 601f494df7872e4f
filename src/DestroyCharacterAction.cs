/*
 * Destroys this action's character after a configurable delay. OnEnter schedules ForceDestruction
 * through DoAfterSeconds, and the nested data class holds that delay and reads and writes it.
 */
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using UnityEngine;

public class DestroyCharacterAction : AbstractAction
{
    public DestroyCharacterActionData editorData = new DestroyCharacterActionData();

    public DestroyCharacterAction() { }
    
    protected DestroyCharacterActionData Data { get { return (DestroyCharacterActionData)data;} }
    
    public override void InitData()
    {
        data = new DestroyCharacterActionData(editorData);
    }

    public override void OnEnter()
    {
        base.OnEnter();
        // The callback checks both this action and its character with Unity's null check, because
        // either may be destroyed before the delay ends. No finish is raised in this method.
        Singleton<StarWarsUtils>.Instance.DoAfterSeconds(Data.delay, () =>
        {
            if (this != null && Character != null)
            {
                Character.ForceDestruction();
            }
        });
    }
    
    public override Dictionary<string, object> Serialize()
    {
        return new Dictionary<string, object>
        {
            {GetType().Name, data.Serialize()}
        };
    }
    
    public override void Deserialize(object jsonData)
    {
        editorData = new DestroyCharacterActionData();
        editorData.Deserialize(jsonData);
    }

    [System.Serializable]
    public class DestroyCharacterActionData : AbstractActionData
    {
        public float delay = 0.0f;
        public DestroyCharacterActionData(DestroyCharacterActionData other) : base(other)
        {
            delay = other.delay;
        }

        public DestroyCharacterActionData()
        {
            
        }

        public override Dictionary<string, object> Serialize()
        {
            var serialize = base.Serialize();
            serialize.Add("delay", delay);
            return serialize;
        }

        public override void Deserialize(object jsonData)
        {
            base.Deserialize(jsonData);
            var dataList = (Dictionary<string, object>)jsonData;
            
            // A missing "delay" key reads as 0, so destruction is scheduled with no wait.
            delay = StarWarsUtils.TryGetValue(dataList, "delay", 0.0f);
        }
    }
}
