/*
 * Lists a shader's properties as Odin dropdown entries whose value is the property name.
 * GetPropertyNameIds labels each entry "Type/name", while GetPropertyName yields only the
 * properties of one ShaderPropertyType, labelled by name alone.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Rendering;

namespace Rentetor.Extensions.Unity
{
    public static class ShaderExtensions
    {
        public static IEnumerable<ValueDropdownItem<string>> GetPropertyNameIds(this Shader shader)
        {
            var propertyCount = shader.GetPropertyCount();
            for (var i = 0; i < propertyCount; i++)
            {
                var propertyName = shader.GetPropertyName(i);
                var type = shader.GetPropertyType(i);
                // The slash in the label groups the entries by property type in the dropdown.
                yield return new ValueDropdownItem<string>($"{type}/{propertyName}", propertyName);
            }
        }

        public static IEnumerable<ValueDropdownItem<string>> GetPropertyName(this Shader shader, ShaderPropertyType type)
        {
            var propertyCount = shader.GetPropertyCount();
            for (var i = 0; i < propertyCount; i++)
            {
                if(shader.GetPropertyType(i) != type)
                    continue;
                
                var propertyName = shader.GetPropertyName(i);
                yield return new ValueDropdownItem<string>(propertyName ?? "", propertyName);
            }
        }
    }
}
