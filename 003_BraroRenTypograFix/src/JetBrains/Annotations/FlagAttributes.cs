/*
 * Declares bit-flag enums whose composite members are unions of the single-bit members.
 */
using System;

namespace JetBrains.Annotations
{
  [Flags]
  public enum ImplicitUseKindFlags
  {
    /// <summary>
    /// Combines the first three bits, 1 | 2 | 4, so Default equals 7.
    /// </summary>
    Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
    Access = 1,
    Assign = 2,
    InstantiatedWithFixedConstructorSignature = 4,
    InstantiatedNoFixedConstructorSignature = 8,
  }

  [Flags]
  public enum ImplicitUseTargetFlags
  {
    Default = Itself,
    Itself = 1,
    Members = 2,
    /// <summary>
    /// 1 | 2 gives 3; Default above shares the value 1 with Itself.
    /// </summary>
    WithMembers = Itself | Members
  }
}
