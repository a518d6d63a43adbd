namespace LinePlot
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A representation of a symbol within a layer.
    /// </summary>
    internal class SymbolLayer : ISymbolLayer
    {
        /// <summary>
        /// List of shapes, kept in a hash set for a quick lookup.
        /// </summary>
        private HashSet<IShape> m_shapes;

        /// <summary>
        /// List of all the symbols/icons/shapes on the layer that are of type <see cref="IMovableShape"/>.
        /// Although this collection will contain references to the m_shapes elements, making housekeeping more error-prone,
        /// it is designed to speed up the repeated operations associated with drawing.
        /// </summary>
        private HashSet<IMovableShape> m_movableShapes;

        /// <summary>
        /// Initializes a new instance of the <see cref="SymbolLayer"/> class.
        /// </summary>
        public SymbolLayer()
        {
            this.m_shapes = new HashSet<IShape>();
            this.m_movableShapes = new HashSet<IMovableShape>();
        }

        /// <summary>
        /// Quick count of a type of symbols stored in this layer.
        /// </summary>
        /// <typeparam name="T">Limiting class.</typeparam>
        /// <returns>Total symbols of this type within this layer.</returns>
        public virtual uint Count<T>() where T : class
        {
            uint count = 0;
            Type type;
            Type funcType = typeof(T);

            foreach (var s in m_shapes)
            {
                type = s.GetType();

                /*
                 * If the type (s) could be cast to type (funcType).
                 */
                if (funcType.IsAssignableFrom(type))
                {
                    ++count;
                }
            }

            return count;
        }

        /// <summary>
        /// Gets all the shapes in this layer in a single list.
        /// </summary>
        /// <returns>
        /// A set of symbols specific to this layer.
        /// </returns>
        public virtual IEnumerable<IShape> GetAllShapes()
        {
            return this.m_shapes;
        }

        /// <summary>
        /// Gets all the symbols of type <typeparamref name="T"/> within this layer.
        /// </summary>
        /// <typeparam name="T">Limiting class of the symbol.</typeparam>
        /// <returns>
        /// A set of symbols specific to this layer.
        /// </returns>
        public virtual IEnumerable<T> ListAll<T>() where T : class
        {
            Type funcType = typeof(T);

            // Quick lists for the well known selections (be cautious when having additions).
            if (funcType == typeof(IMovableShape))
            {
                // The live internal sets are returned, not copies; callers that change the layer
                // while enumerating them get an exception.
                return this.m_movableShapes as IEnumerable<T>;
            }

            if (funcType == typeof(IShape))
            {
                return this.m_shapes as IEnumerable<T>;
            }

            Type shapeT;
            IList<T> retVal = new List<T>();
            foreach (var s in this.m_shapes)
            {
                shapeT = s.GetType();
                // Like Count, this matches the exact runtime type as well as
                // derived types and interface implementers.
                if (funcType.IsAssignableFrom(shapeT))
                {
                    retVal.Add(s as T);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Add a set of shapes to this layer.
        /// </summary>
        /// <param name="shape">A set of new shapes to be added.</param>
        public virtual void Add(IEnumerable<IShape> shape)
        {
            if (null == shape)
            {
                throw new ArgumentNullException("shape", "Cannot add a null set of shapes.");
            }

            foreach (var s in shape)
            {
                this.Add(s);
            }
        }

        /// <summary>
        /// Add a single shape to this layer.
        /// </summary>
        /// <param name="shape">New shape to be added.</param>
        public virtual void Add(IShape shape)
        {
            if (null == shape)
            {
                throw new ArgumentNullException("shape", "Cannot add a null shape.");
            }

            // Do not permit duplicates, if not possible to add, ignore it.
            this.m_shapes.Add(shape);

            /*
             * If the collection holds only movable shapes, we might
             * have traversed this further.
             */ 
            ICompositeShape composite = shape as ICompositeShape;
            if (null != composite)
            {
                // Parts of a composite are added recursively, so the layer holds both the
                // composite and each part.
                this.Add(composite.ListParts());
            }

            IMovableShape m = shape as IMovableShape;
            if (null != m)
            {
                // The movable set mirrors entries of m_shapes so drawing can skip type checks;
                // every path that adds or removes shapes must update both sets.
                this.m_movableShapes.Add(m);
            }
        }

        /// <summary>
        /// Removes a set of shapes from the layer.
        /// </summary>
        /// <param name="shape">A set of new shapes to remove from the layer.</param>
        /// <returns>Total number of removed shapes.</returns>
        public virtual int Remove(IEnumerable<IShape> shape)
        {
            if (null == shape)
            {
                throw new ArgumentNullException("shape", "Cannot remove a null set of shapes.");
            }

            int removed = 0;
            foreach (var s in shape)
            {
                bool r = this.Remove(s);
                if (r)
                {
                    ++removed;
                }
            }

            return removed;
        }

        /// <summary>
        /// Removes a set shape from the layer.
        /// </summary>
        /// <param name="shape">A shape to remove from the layer.</param>
        /// <returns>A value indicating if the shape has been removed.</returns>
        public virtual bool Remove(IShape shape)
        {
            if (null == shape)
            {
                throw new ArgumentNullException("shape", "Cannot remove a null shape.");
            }

            /*
             * If the collection holds only movable shapes, we might
             * have traversed this further.
             */
            IMovableShape m = shape as IMovableShape;
            if (null != m)
            {
                this.m_movableShapes.Remove(m);
            }

            ICompositeShape composite = shape as ICompositeShape;
            if (null != composite)
            {
                // Parts are removed along with the composite, even if they were also added
                // separately.
                this.Remove(composite.ListParts());
            }

            // Might or might not be present in the movable shapes; doesn't matter.
            return this.m_shapes.Remove(shape);
        }

        /// <summary>
        /// Removes all the shapes from this layer.
        /// </summary>
        /// <returns>Total number of removed symbols.</returns>
        public virtual uint Clear()
        {
            /*
             * A prior count might not yield accurate information.
             * Instead, compare the count difference after the operation.
             */
            int prior = this.m_shapes.Count;

            this.m_shapes.Clear();
            this.m_movableShapes.Clear();

            // Returns how many top-level entries were dropped, including composite parts; movable
            // entries are not counted separately.
            return (uint)(prior - this.m_shapes.Count);
        }
    }
}
