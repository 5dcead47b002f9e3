/*
 * Validation checks that return true when the input passes, and otherwise write a short message
 * into errorMsg and return false; on success errorMsg is left as it was.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools {
    public static class Validator {
        public static bool HasReference<T>(T reference, ref string errorMsg) where T : Object {
            // Because T is a UnityEngine.Object, this uses Unity's overloaded ==, so destroyed
            // objects also count as unassigned.
            if (reference == null) {
                errorMsg = "Unassigned !";
                return false;
            }

            return true;
        }

        public static bool NotNullOrEmpty(string value, ref string errorMsg) {
            var result = !value.IsNullOrEmpty();
            if (!result)
                errorMsg = "Unassigned !";
            return result;
        }

        public static bool CheckList<T>(List<T> list, ref string errorMsg) where T : class {
            if (list.IsNullOrEmpty()) {
                errorMsg = "Null or empty !";
                return false;
            }

            // Stops at the first null element.
            for (var index = 0; index < list.Count; index++) {
                if (list[index] == null) {
                    errorMsg = "Has null elements !";
                    return false;
                }
            }

            return true;
        }
    }
}
