using UnityEngine;

//базовый класс для объектов,
//которые лежат в пуле,
//добавляется как маркер типа
//в шаблоны методов
//создания объекта, и как базовый
//класс для объектов

public class Poolable : MonoBehaviour, IPoolItem {
    
    public virtual void Init() { }
}
