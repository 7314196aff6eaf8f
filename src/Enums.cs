/*
 * Declares the class Enums, which has no fields or methods.
 */
using UnityEngine;

class Enums {
  
}
