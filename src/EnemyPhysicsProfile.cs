/*
 * Empty asset type that can be created from the editor menu; it holds no fields.
 */
using Rito.InspectorAttributes;
using UnityEngine;

[CreateAssetMenu(fileName = "EnemyPhyscisProfile", menuName = "Enemy/EnemyPhysicsProfile", order = 0)]
public class EnemyPhysicsProfile : ScriptableObject
{

}
