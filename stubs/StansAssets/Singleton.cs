// Stand-in for Stan's Assets' common code (SA.Common.Pattern.Singleton, SA.Common.Models.Result): a lazily created component singleton and a call result.
using UnityEngine;

namespace SA.Common.Pattern
{
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                }
                if (_instance == null)
                {
                    GameObject go = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<T>();
                }
                return _instance;
            }
        }
    }
}

namespace SA.Common.Models
{
    public class Result
    {
        public Result(bool succeeded)
        {
            IsSucceeded = succeeded;
        }

        public bool IsSucceeded { get; private set; }
    }
}
