/*
 * Declares flag and plain enums passed to code-annotation attributes; CS1591 missing-XML-doc
 * warnings stay off for these public enums and are restored after the namespace.
 */
#pragma warning disable 1591

using System;

namespace ZallaLor.Client.UserControls.Annotations
{
  [Flags]
  public enum ImplicitUseTargetFlags {
    Default = 1,
    /// <summary>
    /// Itself shares value 1 with Default, so the two are interchangeable.
    /// </summary>
    Itself = 1,
    Members = 2,
    /// <summary>
    /// Equals Itself | Members.
    /// </summary>
    WithMembers = 3,
    WithInheritors = 4,
  }

  [Flags]
  public enum ImplicitUseKindFlags {
    /// <summary>
    /// Combines Access, Assign and InstantiatedWithFixedConstructorSignature (1|2|4) but not 8.
    /// </summary>
    Default = 7,
    Access = 1,
    Assign = 2,
    InstantiatedWithFixedConstructorSignature = 4,
    InstantiatedNoFixedConstructorSignature = 8,
  }

  public enum AssertionConditionType
  {
    IS_TRUE = 0,
    IS_FALSE = 1,
    IS_NULL = 2,
    IS_NOT_NULL = 3,
  }

  public enum InjectedLanguage {
    CSS,
    HTML,
    JAVASCRIPT,
    JSON,
    XML,
  }

  [Flags]
  public enum CollectionAccessType {
    None = 0,
    Read = 1,
    ModifyExistingContent = 2,
    /// <summary>
    /// Bits 2|4, so testing for ModifyExistingContent also matches this.
    /// </summary>
    UpdatedContent = 6,
  }
}

#pragma warning restore 1591
