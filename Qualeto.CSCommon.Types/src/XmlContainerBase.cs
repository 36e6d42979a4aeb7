using System;
using System.Linq;
using System.Xml.Linq;
using Qualeto.CSCommon.Types.Exceptions;
using Qualeto.CSCommon.Types.Properties;

namespace Qualeto.CSCommon.Types
{
    /// <summary>
    /// Base class for classes that store data as a field and value with this field to it.
    /// Inherited classes should create there own xml structure stored in field and add link to this structure in value.
    /// </summary>
    public class XmlContainerBase : XElementBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="root">Xml structure from parent (usually split to n children)</param>
        public XmlContainerBase(XElement root) : base(root)
        {
        }


        #region Validators

        /// <summary>
        /// Check if root node is correct
        /// </summary>
        /// <param name="node"></param>
        protected void ValidateRoot(string node)
        {
            if (Root == null)
            {
                return;
            }
            // invalid xml
            if (String.Compare(Root.Name.ToString(), node, StringComparison.OrdinalIgnoreCase) != 0)
            {
                Root = null;
            }
        }

        /// <summary>
        /// Validate node in xml
        /// </summary>
        /// <typeparam name="TNode"></typeparam>
        /// <param name="setter"></param>
        /// <param name="getValue"></param>
        protected void ValidateNode<TNode>(Action<TNode> setter, Func<TNode> getValue)
        {
            setter(getValue());
        }

        /// <summary>
        /// Validate node attribute in xml
        /// </summary>
        /// <typeparam name="TAttr"></typeparam>
        /// <param name="setter"></param>
        /// <param name="getValue"></param>
        protected void ValidateAttribute<TAttr>(Action<TAttr> setter, Func<TAttr> getValue)
        {
            setter(getValue());
        }



        #endregion

        #region Adding objects

        /// <summary>
        /// Add object with empty contructor
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        protected XElementBase AddObject(Type type)
        {
            // create instance
            var constructor = type.GetConstructor(new Type[] { });
            // no constructor exist
            if (constructor == null)
            {
                throw new MessageException("Object doesn't have parameterless constructor: " + type.Name);
            }
            var result = (XElementBase)constructor.Invoke(new object[] { });
            Root.Add(result.Root);
            return result;
        }

        /// <summary>
        /// Add object with single xml constructor
        /// </summary>
        /// <param name="type"></param>
        /// <param name="node"></param>
        /// <returns></returns>
        protected XElementBase AddObject(Type type, string node)
        {
            try
            {
                // validate if exist
                var tmp = GetElement(node);
                if (tmp == null)
                {
                    return AddObject(type);
                }

                // create instance
                var constructor = type.GetConstructor(new[] { typeof(XElement) });
                // no constructor exist
                if (constructor == null)
                {
                    throw new MessageException("Object doesn't have constructor with single XElement parameter: " + type.Name);
                }
                return (XElementBase)constructor.Invoke(new object[] { tmp });
            }
            catch (ArgumentNullException)
            {
                throw;
            }
            catch (XmlBaseException)
            {
                throw;
            }
        }


        #endregion

        #region Fields Cache

        /// <summary>
        /// Create field with type
        /// </summary>
        /// <param name="root"></param>
        /// <param name="fieldType"></param>
        /// <returns></returns>
        protected static object CreateField(XElement root, Type fieldType)
        {
            // validate root
            if (root == null)
            {
                return null;
            }

            // get constructor
            var constructor = fieldType.GetConstructor(new Type[] { typeof(XElement) });
            // if there is no constructor
            if (constructor == null)
            {
                return null;
            }

            // set new field
            return constructor.Invoke(new object[] { root });
        }

        /// <summary>
        /// Setter field with cache
        /// </summary>
        /// <param name="source"></param>
        /// <param name="rootNode"></param>
        /// <param name="setFieldVariable"></param>
        /// <param name="createInstance"></param>
        protected void SetField(object source, string rootNode, Action<object> setFieldVariable, Func<object, XElementBase> createInstance)
        {
            // clear node
            var node = GetElement(rootNode);
            if (node != null) // remove node from structure
            {
                node.Remove();
            }

            // if null
            if (source == null)
            {
                setFieldVariable(null);
                return;
            }

            // create instance
            var result = createInstance(source);
            if (result == null)
            {
                return;
            }
            // add to parent
            Root.Add(result.Root);

            // set chache
            setFieldVariable(result);

        }

        #endregion

    }
}
