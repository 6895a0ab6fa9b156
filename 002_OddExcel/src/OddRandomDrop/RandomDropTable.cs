using System.Collections.Generic;
using UnityEngine;

namespace OddRandomDrop
{
    /// <summary>
    /// Weighted list of objects. Weights are relative and need not sum to 1.
    /// </summary>
    [System.Serializable]
    public class RandomDropTable
    {
        [System.Serializable]
        public class ObjectEntry
        {
            public Object dropObject;
            public float probability;
        }

        [SerializeField]
        private List<ObjectEntry> objectList = new List<ObjectEntry>();
        [SerializeField]
        private System.Type typeRestriction = typeof(Object);

        public int GetCount()
        {
            // Guards against a null list. The other members assume the list is non-null.
            if (objectList != null)
                return objectList.Count;
            return 0;
        }

        public Object GetRandomDrop()
        {
            Object foundDrop = null;
            float totalProb = GetProbabilityTotal();
            float randomRange ;

            // Drawn before the empty check. Random.Range(float, float) can return both 0 and
            // totalProb.
            randomRange = Random.Range(0.0f, totalProb);
            //Make sure that the object list isn't empty.
            if (objectList.Count > 0)
            {
                //If the total probabilty is 0 then change it so that it has even chance to spawn an object

                if (totalProb <= 0)
                    return objectList[Random.Range(0, objectList.Count)].dropObject;

                //Choose a random object
                int randomIndex = Random.Range(0, objectList.Count);

                //Loop through the list till you find an object that matches the probability
                while (GetProbabilityAtIndex(randomIndex) < randomRange)
                {
                    // Each miss lowers the target by the average weight and draws a new index, so
                    // the loop ends once a drawn weight reaches the target. For weights 1 and 3
                    // (total 4) and a target of 3.5, the target steps down by 2 per miss: 3.5,
                    // then 1.5, then -0.5, which any entry meets.
                    randomRange -= totalProb / objectList.Count;
                    randomIndex = Random.Range(0, objectList.Count);
                }

                //Once you have found a result, return it.
                foundDrop = objectList[randomIndex].dropObject;
            }

            // Null only when the list is empty.
            return foundDrop;
        }

        ///<summary>
        /// Returns a list of all the Objects that have been assigned to this table
        ///</summary>
        public List<Object> GetDropObjects()
        {
            List<Object> dropObjects = new List<Object>();

            //Collect every entry that has an object assigned
            for (int i = 0; i < this.objectList.Count; i++)
            {
                // Entries without an object are skipped, so the result can be shorter than
                // GetCount().
                if (this.objectList[i].dropObject != null)
                {
                    dropObjects.Add(this.objectList[i].dropObject);
                }
            }

            return dropObjects;
        }

        ///<summary>
        /// Adds a new set of variables to the list that defines an object and it's relevance
        ///</summary>
        public void AddEntry()
        {
            // A new entry has a null object and probability 0.
            objectList.Add(new ObjectEntry());
        }

        ///<summary>
        /// Removes the last member of the list
        ///</summary>
        public void RemoveEntry()
        {
            // Does nothing on an empty list.
            if (objectList.Count > 0 )
            {
                objectList.RemoveAt(objectList.Count - 1);
            }
        }

        ///<summary>
        /// Returns the Object at the zero indexed location provided
        ///</summary>
        public Object GetObjectAtIndex(int index)
        {
            // The index accessors throw for indices outside 0 to Count-1.
            return objectList[index].dropObject;
        }

        ///<summary>
        /// Sets the Object at the zero indexed location provided
        ///</summary>
        public void SetObjectAtIndex(int index, Object newObject)
        {
            objectList[index].dropObject = newObject;
        }

        ///<summary>
        /// Sets the Probability of the Object at the zero indexed location provided
        ///</summary>
        public void SetProbabilityAtIndex(int index, float value)
        {
            objectList[index].probability = value;
        }

        ///<summary>
        /// Gets the probability of the Object a the zero indexed location provided
        ///</summary>
        public float GetProbabilityAtIndex(int index)
        {
            return objectList[index].probability;
        }

        ///<summary>
        /// Sets the type restriction of the table
        ///</summary>
        public void SetTypeRestriction(System.Type type)
        {
            typeRestriction = type;
        }

        ///<summary>
        /// Returns the type of the restriction
        ///</summary>
        public System.Type GetTypeRestriction()
        {
            return typeRestriction;
        }

        /// <summary>
        /// Plain sum of all weights. It is 0 for an empty list, and negative weights lower it.
        /// </summary>
        public float GetProbabilityTotal()
        {
            float totalProb = 0;

            //Make sure that the object list isn't empty.
            if (objectList.Count > 0)
            {
                //Add up the probabilities of every entry
                for (int i = 0; i < objectList.Count; i++)
                {
                    totalProb += objectList[i].probability;
                }
            }

            return totalProb;
        }
    }
}
