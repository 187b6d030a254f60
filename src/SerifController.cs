/*
 * Spawns a pooled "Serif" object where a raycast hit a tree. It faces the object along the surface
 * normal, parents it to the hit object, and gives it a random material and roll. It returns the
 * object to the pool after DESPAWN_TIME seconds. Null, Animal and Rock hits spawn nothing, and any
 * other value leaves serif null.
 */
using GameItems;
using UnityEngine;

public class SerifController : MonoBehaviour {
	public const float DESPAWN_TIME = 5;
    [SerializeField] private Renderer _render;
    [SerializeField] private Transform _transform;
    [SerializeField] private Material[] _materials;
	
    [SerializeField] Vector3 rotation;


    public static void CreateSerif(RaycastHit hit, DamageType dt)
    {
        GameObject serif=null;
        switch (dt)
        {
            case DamageType.Null:
                {
                    return;
                }
            case DamageType.Animal:
                {
                    return;
                }
            case DamageType.Tree:
                {
                    serif = SmartPool.Instance.Spawn(Resources.Load("Serif")as GameObject, hit.point, Quaternion.identity);
                    break;
                }
            case DamageType.Rock:
                {
                    return;
                }
        }
        if (!serif) return;
        
        serif.transform.forward = hit.normal;
        serif.transform.parent = hit.transform;
        var s = serif.GetComponent<SerifController>();
        s.Randomize();
        // Invoke finds Despawn by name, so renaming that method silently stops the despawn.
        s.Invoke("Despawn", DESPAWN_TIME);
    }
	
    public void Randomize()
    {

       _render.material = _materials[Random.Range(0,_materials.Length)];

        // Adds a random roll about local Z on top of the facing set from the normal; the int
        // overload of Random.Range gives 30 to 59 degrees.
        _transform.rotation *= 
            Quaternion.Euler(0, 0, Random.Range(30,60));
    }
    public void Despawn() {
	    SmartPool.Instance.Despawn(gameObject); 
    }
}
