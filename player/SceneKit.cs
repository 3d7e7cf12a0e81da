/*
 * Helpers that build scene objects in code and supply what a scene file would otherwise hold. Obj,
 * Add, Button, OnClick and Pedal create objects and attach listeners, while Inactive, Many and
 * Sprites keep builders short. Fill walks the objects created since a given index and sets every
 * still-null public field of each game-assembly component using Make. Into then reparents the
 * objects held in named fields, so it has to run after Fill whenever Fill is what created them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// What the Unity editor would hold for a scene: objects, their wiring and blank placeholder art.
public static class SceneKit
{
    /// <summary>
    /// Game components are told apart from engine ones by their assembly. Fill fills only
    /// components from this assembly, and Make treats field types from it as scene controllers.
    /// </summary>
    static readonly Assembly game = typeof(GameData).Assembly;

    public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, params Type[] types)
    {
        var go = new GameObject(name, types);
        // SetParent with false keeps local values; the position is then set as local, so x and y
        // are relative to the parent, or to the world for root objects.
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    public static T Add<T>(string name, Transform parent = null, float x = 0, float y = 0) where T : Component =>
        Obj(name, parent, x, y, typeof(T)).GetComponent<T>();

    public static GameObject Inactive(Component c)
    {
        c.gameObject.SetActive(false);
        return c.gameObject;
    }

    public static Button Button(string name, Transform parent, UnityAction onClick)
    {
        var button = Obj(name, parent, 0, 0, typeof(Image), typeof(Button)).GetComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }

    public static Button OnClick(Component c, UnityAction onClick)
    {
        // An existing Button on the object is reused, so calling this twice adds a second listener
        // rather than a second Button.
        var button = c.GetComponent<Button>() ?? c.gameObject.AddComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }

    public static EventTrigger Pedal(GameObject go, UnityAction down, UnityAction up)
    {
        var pedal = go.AddComponent<EventTrigger>();
        pedal.pointerDown.AddListener(down);
        pedal.pointerUp.AddListener(up);
        return pedal;
    }

    // Puts the named fields' objects of an owner into a window, where the editor would have laid them out.
    public static void Into(Component window, object owner, params string[] fields)
    {
        foreach (string field in fields)
        {
            // Reads the owner's public field by name. The value must be a GameObject or a
            // Component; otherwise the cast throws.
            object part = owner.GetType().GetField(field).GetValue(owner);
            (part as GameObject ?? ((Component)part).gameObject).transform.SetParent(window.transform, false);
        }
    }

    public static T[] Many<T>(int count, Func<int, T> make) => Enumerable.Range(0, count).Select(make).ToArray();

    /// <summary>
    /// Names run from 0 up, so Sprites("wheel", 3) gives wheel0, wheel1 and wheel2.
    /// </summary>
    public static Sprite[] Sprites(string name, int count) => Many(count, i => new Sprite(name + i));

    // Fills every public component, object, clip, sprite, curve and array field still empty with a new object named
    // after the field: a project controller is the scene's one, a component the owner holds is its own.
    public static void Fill(int firstObject)
    {
        var done = new HashSet<Component>();
        // Passes repeat until one meets no unvisited game component, because Make can add objects
        // partway through a pass. ToArray takes a snapshot so those new objects don't disturb the
        // current pass; the next pass picks them up.
        for (bool more = true; more;)
        {
            more = false;
            foreach (Component c in EngineHost.Objects.Skip(firstObject).ToArray().SelectMany(g => g.GetComponents<Component>()))
            {
                // done.Add runs before the assembly test, so engine components are recorded too
                // and are never examined again.
                if (!done.Add(c) || c.GetType().Assembly != game) continue;
                more = true;
                foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                    if (f.GetValue(c) == null) f.SetValue(c, Make(f.FieldType, f.Name, c, firstObject));
            }
        }
    }

    static object Make(Type type, string name, Component owner, int firstObject)
    {
        if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
        if (type == typeof(GameObject)) return Obj(name, owner.transform);
        if (type == typeof(AudioClip)) return new AudioClip(name);
        if (type == typeof(Sprite)) return new Sprite(name);
        // The curve rises from 0 to 1 and falls back to 0 at times 0, 0.5 and 1.
        if (type == typeof(AnimationCurve)) return new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
        if (!typeof(Component).IsAssignableFrom(type)) return null;
        if (typeof(Transform).IsAssignableFrom(type)) return Obj(name, owner.transform).transform;
        // A game-assembly type resolves to the first such component on a non-prefab object created
        // since firstObject, so every field of that type shares one instance. If no such component
        // exists yet, the result is null.
        if (type.Assembly == game)
        {
            return EngineHost.Objects.Skip(firstObject).Where(g => !EngineHost.IsPrefab(g))
                .Select(g => g.GetComponent(type)).FirstOrDefault(x => x != null);
        }
        // For an engine component, the owner's own component is used if it has one; otherwise a
        // new child named after the field is created. Collider2D is abstract, so a BoxCollider2D
        // is created in its place.
        Component own = owner.GetComponent(type);
        if (own != null) return own;
        Type concrete = type == typeof(Collider2D) ? typeof(BoxCollider2D) : type;
        return Obj(name, owner.transform, 0, 0, concrete).GetComponent(type);
    }
}
