using UnityEngine;

// What a voidmite can chase and hit: the ship's weak points and the player in space
public interface IEnemyTarget
{
    bool IsAlive();
    void DealDamage(float damage);
    Vector3 GetPosition();
    Transform GetTransform();
}
