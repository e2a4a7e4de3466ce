using System;
using Numerics;

namespace Numerics
{
    /// <summary>
    /// Describes the Adams multi step coefficients.
    /// </summary>
    public class AdamsMultiStepCoefficients
    {
        /// <summary>
        /// Calculates the Adams-Bashford coefficients.
        /// </summary>
        /// <param name="node">Integration nodes. x_node.Length = n indicates n integrations.</param>
        /// <returns>β_(n-1)[k] coefficients for nodes in the range [x0, x_node].</returns>
        public static double[] AdamsBashford(params double[] node)
        {
            // reorder nodes
            double[] vec=new double[node.Length-1];

            // node[0] is the predictor point, so it is dropped and only node[1..] serve as
            // interpolation nodes for the derivative polynomial.
            for(int k=0;k<vec.Length;k++)
                vec[k]=node[k+1];

            // calculate beta coefficents for range [node[1]=pmin , node[0]=pmax]
            double[] X=AdamsCoefficients(vec,(double)node.GetValue(1),(double)node.GetValue(0));                      
            
            // the lowest order term is x0, i.e., β_(n-1)[0] = 0;
            double[] beta=new double[node.Length];
            // Slot 0 stands for the predictor point itself, which carries no weight in an explicit
            // step; callers read beta[k+1] for the k-th derivative value.
            beta[0]=0.0;
        
            for(int k = 1; k < beta.Length; k++)                                
                beta[k]=X[k-1];

            // The result is one longer than the solved system, e.g. 3 nodes give 2 weights from
            // AdamsCoefficients and a 3-element beta.
            return beta;                        
        }

        /// <summary>
        /// Calculates the Adams-Moulton coefficients.        
        /// </summary>
        /// <param name="node">Integration nodes. x_node.Length = n indicates n integrations.</param>
        /// <returns>β_n[k] coefficients for nodes in the range [x0, x_node].</returns>
        public static double[] AdamsMoulton(params double[] node)
        {
            // check size                        
            // the minimum number of integration nodes including x0 is 2 
            if(node.Length < 2 )
                throw new Exception("AdamsMultiStepCoefficients.AdamsMoulton: Number of nodes = " +node.Length +" is below minimum = 2.");                        
            
            // Unlike AdamsBashford, node[0] stays in the system, so the predictor point gets its
            // own weight and the result has node.Length entries.
            return AdamsCoefficients(node,(double)node.GetValue(1),(double)node.GetValue(0));                      
        }
        /// <summary>
        /// Calculates the beta coefficients for a given set of integration nodes.
        /// </summary>
        /// <param name="node">Array containing all evaluation nodes. The first entry corresponds to the predictor point.</param>
        /// <param name="pmin">Integration start point.</param>
        /// <param name="pmax">Integration end point.</param>
        /// <returns>The calculated β coefficients.</returns>
        private static double[] AdamsCoefficients(double[] node,double pmin,double pmax)
        {
            // One weight per node, so the polynomial fitted through the nodes has degree n-1.
            int n=node.Length;

            double[,] wmatrix=new double[n,n];
            double[] d=new double[n];                
            double power1=1.0;
            double power2=1.0;

            // Row 0 of the matrix is all ones; d[k] is the exact integral of x^k from pmin to
            // pmax, e.g. pmin=1, pmax=2, k=1 gives (4-1)/2 = 1.5.
            for(int k=0;k<n;k++)
            {                
                wmatrix[0,k]=1.0;                                                
                
                // Powers run one ahead of k, so after this step power2 = pmax^(k+1) and power1 =
                // pmin^(k+1), matching the division by k+1.
                power2=power2*pmax;
                power1=power1*pmin;                              
            
                d[k]=(power2-power1)/(k+1);                                
            }

            // create wmatrix Vandermonde matrix wmatrix[i,j]=(nodes[j])^i         
            for(int k=1;k<n;k++)
            {
                // Each row is the previous row times the node value, giving wmatrix[k,nd] =
                // node[nd]^k without calling Math.Pow.
                for(int nd=0;nd<n;nd++)
                    wmatrix[k,nd]=wmatrix[k-1,nd]*node[nd];			                                                            
            }                
                
            // returns coefficients relative to node[0]
            return LinearEquSystem.GaussElimination(wmatrix,d);   
        }
												
        /// <summary>
        /// Performs an Adams-Bashford predictor step.
        /// </summary>
        /// <param name="x">Array containing all evaluation nodes. The first entry corresponds to the predictor point.</param>
        /// <param name="y">The last function evaluation y(x[end]).</param>
        /// <param name="dydx">Derivative evaluations at each node x i.e., dydx = dy/dx.</param>
        /// <returns>Numerically estimated function value at x1+h, i.e., y(xend+h).</returns>
        public static double AdamsBashfordPredictor(double[] x, double y, double[] dydx)
        {
            // x must still hold the predictor point in x[0]; beta[0] belongs to it and is skipped
            // below.
            double[] beta=AdamsBashford(x);
                        
            double sum=y;
           
            // dydx[k] pairs with node x[k+1], so dydx may have at most x.Length-1 entries or beta
            // runs out of range.
            for(int k=0;k<dydx.Length;k++)
                sum=sum+beta[k+1]*dydx[k];                          

            return sum;
        }

        /// <summary>
        /// Performs an Adams-Bashford predictor step for multiple solutions.
        /// </summary>
        /// <param name="x">Array containing all evaluation nodes. The first entry corresponds to the predictor point.</param>
        /// <param name="y">Array of solutions. The last element of each solution array of y is considered.</param>
        /// <param name="dydx">Array of derivatives for each solution. The first index corresponds to the solution and the second to the node at which the derivative of the solution was evaluated.</param>
        /// <returns>Returns the next iteration step applied to each inputted element in y and dydx.</returns>
        public static double[] AdamsBashfordPredictor(double[] x, double[] y, params double[][] dydx)
        {
            // Only y.Length rows of dydx are used; extra rows are allowed and ignored.
            if(y.Length>dydx.Length)
                throw new Exception("AdamsMultiStepCoefficients.AdamsBashfordPredictor: Array size mismatch solution array y.Length = " +y.Length +" and derivative array dydx.Length = " +dydx.Length +".");
     
            double[] beta=AdamsBashford(x);
            // Cloned so that the caller's y array is never modified.
            double[] value=y.Clone() as double[];
                        
            // Every solution must share the node count of dydx[0], which is checked per row below.
            int nu=dydx[0].Length;

            for(int k=0;k<y.Length;k++)
            {                
                // check size
                if(nu!=dydx[k].Length)
                    throw new Exception("AdamsMultiStepCoefficients.AdamsBashfordPredictor: Array size mismatch derivative array dydx[0].Length = " +dydx[0].Length +" and dydx[" +k +"].Length = " +dydx[k].Length +".");
                
                for(int l=0;l<nu;l++)
                    value[k]+=beta[l+1]*dydx[k][l];
            }
            return value;
        }
    }
}
